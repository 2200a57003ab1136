/*
 * Callback signature for events that pass one GameObject, the type used by IUnit.ObjectDestroyed.
 */
using UnityEngine;

public delegate void DestroyFromListEventHandler(GameObject obj);
