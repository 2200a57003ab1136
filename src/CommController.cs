/*
 * Posts small reports to fixed web endpoints, choosing the form fields and target URL from an
 * event name. Request fills a WWWForm for the matching event, sends it with WWW and keeps a
 * coroutine running until the transfer finishes. Instance returns an existing scene component or
 * creates a new persistent one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommController : StateManager
{
	public const string EVENT_COMM_DEMO_COMPLETED	= "EVENT_COMM_DEMO_COMPLETED";
	public const string EVENT_COMM_LEVEL_FAILED		= "EVENT_COMM_LEVEL_FAILED";
	public const string EVENT_COMM_LEVEL_PLAYED		= "EVENT_COMM_LEVEL_PLAYED";
	
	public const string URL_DEMO_COMPLETED			= "http://www.game-studio.example/AnticleaDemoCompleted.php";
	public const string URL_LEVEL_FAILED			= "http://www.game-studio.example/AnticleaLevelFailed.php";
	public const string URL_LEVEL_PLAYED			= "http://www.game-studio.example/AnticleaLevelPlayed.php";
	
	public event CommEventHandler ComEvent;
	
	private static CommController _instance;
	
	private string		m_event;
	
    private CommController() { }
    
    public static CommController Instance
    {
       get
	   {
          if (_instance == null)
          {
             _instance = (CommController) FindObjectOfType(typeof(CommController));
             
             if (_instance == null)
             {
                 GameObject container = new GameObject();
                 container.name = "CommController";
                 _instance = (CommController) container.AddComponent(typeof(CommController));
                 // Only a newly created controller is kept across scene loads; one found in the
                 // scene keeps its normal lifetime.
                 DontDestroyOnLoad(container);
             }
          }    
          return _instance;
       }
    }
	
	private void Start() 
	{
	}
	
	public void Init()
	{
	}
	
	public void Request( string _event, params System.Object[] _list )
	{
		string	_file	= string.Empty;
		
		WWWForm	_form	= new WWWForm();
		
		switch (_event)
		{
			case EVENT_COMM_DEMO_COMPLETED:
				// For this event _list[0] must be the email string and _list[1] the feedback
				// string; wrong types throw InvalidCastException.
				string _email	= (string) _list[0];
				// An email of two characters or fewer sends nothing and returns at once.
				if ( _email.Length > 2 )
				{
					_form.AddField("email", (string) _list[0]);
					_form.AddField("feedback", (string) _list[1]);
					_file		= URL_DEMO_COMPLETED;
				}
				else
					return;
			break;
			case EVENT_COMM_LEVEL_FAILED:
				_form.AddField("level", (string) _list[0]);
				_file		= URL_LEVEL_FAILED;
			break;
			case EVENT_COMM_LEVEL_PLAYED:
				_form.AddField("level", (string) _list[0]);
				_file		= URL_LEVEL_PLAYED;
			break;
		}
		// An unknown event name leaves _file empty, so no request is made.
		if ( _file.Length > 1 ) 
		{
			WWW _www = new WWW( _file, _form );
			StartCoroutine( WaitForRequest( _www ) );
		}
	}
	
	//wait until the download is done
    private IEnumerator WaitForRequest(WWW www)
    {
        // Yielding the WWW object suspends the coroutine until the upload and response complete.
        yield return www;
    }
}
