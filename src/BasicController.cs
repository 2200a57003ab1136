/*
 * Keeps one BasicController per scene and fans named events, with any arguments, out to every
 * handler subscribed to BasicEvent. Instance first searches the scene for an existing component
 * and only builds a new GameObject named "BasicController" when none is found. Destroy removes
 * that object and clears the cached reference, so the next Instance call finds or creates a fresh
 * one.
 */
using UnityEngine;

public class BasicController : StateManager
{
	public const string EVENT_MOUSE_DOWN			= "EVENT_MOUSE_DOWN";
	public const string EVENT_MOUSE_MOVE			= "EVENT_MOUSE_MOVE";
	public const string EVENT_MOUSE_UP				= "EVENT_MOUSE_UP";
	
	public event BasicEventHandler BasicEvent;
	
	private static BasicController _instance;
    private BasicController() { }
    
    public static BasicController Instance
    {
       get
	   {
          if (_instance == null)
          {
             _instance = (BasicController) FindObjectOfType(typeof(BasicController));
             
             if (_instance == null)
             {
                 GameObject container = new GameObject();
                 container.name = "BasicController";
                 _instance = (BasicController) container.AddComponent(typeof(BasicController));
             }
          }    
          return _instance;
       }
    }
	
	public void Destroy()
	{
        DestroyObject(_instance.gameObject);
        _instance = null;
	}
	
	public void DispatchBasicEvent( string _nameEvent, params System.Object[] _list )
	{
		// With no subscribers the dispatch does nothing.
		if ( BasicEvent != null )
			BasicEvent( _nameEvent, _list );
	}
}
