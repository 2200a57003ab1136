/*
 * Delegate signatures for named events that carry either a variable list of arguments or a single
 * string.
 */
using UnityEngine;

public delegate void BasicEventHandler(string _nameEvent, params object[] _list);

public delegate void CommEventHandler(string _nameEvent, string _data);
