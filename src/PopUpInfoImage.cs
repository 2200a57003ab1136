/*
 * Shows an info popup whose text, OK button, fade and timeout come from PopUpInfoText, and adds an
 * image with next and previous buttons. Paging shows earlier entries of
 * GameDataManager.Instance.DisplayedMessages again, without fading.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpInfoImage : PopUpInfoText
{
	public Sprite[] ImagesMessages;

	private Image m_imageContent;

	private Button m_nextButton;
	private Button m_previousButton;
	private int m_currentPage = -1;

	// constructor
	public PopUpInfoImage()
	{
		ChangeState(STATE_NULL);
	}

	// Use this for initialization
	void Start()
	{ }

	/// <summary>
	/// The base cleanup runs first, which removes the OK listener and destroys the message screen;
	/// the paging listeners are removed after it.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();
		if (m_nextButton!=null)
		{
			m_nextButton.onClick.RemoveAllListeners();
			m_nextButton = null;
		}

		if (m_previousButton!=null)
		{
			m_previousButton.onClick.RemoveAllListeners();
			m_previousButton = null;
		}

	}

	// show text of 
	public void ShowTextImage(int _image, string _text, float _time, bool _fade, bool _previous, bool _next)
	{
		// The other overload hides both paging buttons, so they can only be turned on after it
		// returns.
		ShowTextImage(_image,_text,_time,_fade);
		m_previousButton.gameObject.SetActive(_previous);
		m_nextButton.gameObject.SetActive(_next);
	}

	// show text of 
	public void ShowTextImage(int _image, string _text, float _time, bool _fade)
	{
		if (m_imageContent==null)
		{
			m_imageContent = GameObject.Find("Image example").GetComponent<Image>();
			m_nextButton = transform.Find("Popup/Base_Map/Button_Next").GetComponent<Button>();
			m_nextButton.onClick.AddListener(NextPage);
			m_previousButton = transform.Find("Popup/Base_Map/Button_Previous").GetComponent<Button>();
			m_previousButton.onClick.AddListener(PreviousPage);
		}

		m_previousButton.gameObject.SetActive(false);
		m_nextButton.gameObject.SetActive(false);

		if (_image == 23)
			m_imageContent.overrideSprite = ImagesMessages[23];
		else
			m_imageContent.overrideSprite = ImagesMessages[_image];

		ShowText(_text, _time, _fade);
	}

	private void NextPage()
	{
		m_currentPage++;

		DisplayNewMessageHistoric(m_currentPage);
	}


	private void PreviousPage()
	{
		m_currentPage--;

		DisplayNewMessageHistoric(m_currentPage);
	}
	
		
	private void DisplayNewMessageHistoric(int _number)
	{
		if (_number < 0 || _number >= GameDataManager.Instance.DisplayedMessages.Count )
			return;

		SoundController.Instance.PlaySoundSelection();

		string newString = GameDataManager.Instance.DisplayedMessages[_number];

		// Each entry holds an image index, a text and a display time joined by colons, e.g.
		// "3:Hello:2.5"; an entry with any other number of parts, such as text with its own colon,
		// is skipped. With 4 entries and _number 3, prev is true and next is false.
		string[] values = newString.Split(new char[] {':'});
		if (values.Length == 3)
		{
			bool prev = (_number > 0);
			bool next = (_number < (GameDataManager.Instance.DisplayedMessages.Count-1));
			ShowTextImage(int.Parse(values[0]), values[1], float.Parse(values[2]), false, prev, next);
		}
	}
}
