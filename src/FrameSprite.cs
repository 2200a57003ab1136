/*
 * Plays flipbook animations over the images array and draws the current frame with
 * GUI.DrawTexture. InitAnimation must run first: it parses each "first,last,delay" entry of
 * animations into m_animations. ChangeAnimation picks one entry, restarts it at its first frame
 * and resets the optional size and flip. Each Render or RenderExtra call advances the frame timer
 * by Time.deltaTime and draws at the chosen alignment.
 */
using UnityEngine;
using System.Globalization;

public class FrameSprite : StateManager 
{	
	public const int ALIGN_TOP_LEFT					= 0;
	public const int ALIGN_CENTER					= 1;
	public const int ALIGN_CENTER_BOTTOM			= 2;
	
	public Texture2D[]		images;
	public string[]			animations;
	/// <summary>
	/// Per animation: x is the first frame index, y the last, z the seconds each frame is shown.
	/// </summary>
	protected Vector3[]			m_animations;
	protected int			m_animation;
	protected bool			m_loop;
	protected int			m_firstFrame;
	protected int			m_lastFrame;
	protected int			m_currentFrame;
	protected int			m_align;
	protected float			m_delayFrame;
	protected float			m_width;
	protected float			m_height;
	protected bool			m_flipped;
	
	public void Destroy()
	{
        DestroyObject(gameObject);
	}
	
	public void InitAnimation()
	{
		m_animations	= new Vector3[animations.Length];
		for ( int i = 0; i < animations.Length; i++ )
		{
			string[] _params	= animations[i].Split(',');
			// "0,3,0.1" becomes (0, 3, 0.1); the invariant culture makes the delay parse with a
			// dot in any locale, and a malformed entry throws.
			m_animations[i]		= new Vector3( int.Parse( _params[0] ), int.Parse( _params[1] ), float.Parse( _params[2], CultureInfo.InvariantCulture ) );
		}
	}
	
	public void ChangeAnimation( int _animation, bool _loop, int _align )
	{
		m_animation			= _animation;
		m_loop				= _loop;
		m_align				= _align;
		m_firstFrame		= (int) m_animations[m_animation].x;
		m_lastFrame			= (int) m_animations[m_animation].y;
		m_delayFrame		= m_animations[m_animation].z;
		m_currentFrame		= m_firstFrame;
		// -1 means draw at the texture's own size.
		m_width				= -1;
		m_height			= -1;
		m_flipped			= false;
	}
	
	public void ChangeAnimation( int _animation, bool _loop, int _align, bool _flipped )
	{
		ChangeAnimation( _animation, _loop, _align );
		m_flipped			= _flipped;
	}
	
	public void ChangeAnimation( int _animation, bool _loop, int _align, float _width, float _height )
	{
		ChangeAnimation( _animation, _loop, _align );
		m_width				= _width;
		m_height			= _height;
	}
	
	public void ChangeAnimation( int _animation, bool _loop, int _align, bool _flipped, float _width, float _height )
	{
		ChangeAnimation( _animation, _loop, _align );
		m_flipped			= _flipped;
		m_width				= _width;
		m_height			= _height;
	}
	
	public void Render( float _x, float _y )
	{
		RenderExtra( _x, _y, 0, 0 );
	}
	
	public void RenderExtra( float _x, float _y, float _shiftX, float _shiftY )
	{
		m_timeAcum				+= Time.deltaTime;
		// With a delay of 0.1, the frame steps once the accumulated time passes 0.1; any leftover
		// time is dropped, so a call advances at most one frame.
		if ( m_timeAcum > m_delayFrame )
		{
			m_timeAcum			= 0;
			m_currentFrame ++; 
			
			// Past the last frame it wraps back to the first, or stays on the last when not looping.
			if ( m_currentFrame > m_lastFrame ) 
			{
				m_currentFrame	= m_loop ? m_firstFrame : m_lastFrame;
			}
		}
		
		Texture2D _tmpTexture	= images[ m_currentFrame ];
		
		float _width			= _tmpTexture.width;
		float _height			= _tmpTexture.height;
		
		// Both width and height must be set for the override to apply.
		if ( m_width != -1 && m_height != -1 )
		{
			_width				= m_width;
			_height				= m_height;
		}
		
		switch ( m_align ) 
		{
			case ALIGN_TOP_LEFT:
				// A negative width mirrors the image; shifting x by the width keeps the mirrored
				// sprite in the same area.
				GUI.DrawTexture( new Rect( _x + ( m_flipped ? _width : 0) + _shiftX, _y + _shiftY, m_flipped ? -_width : _width, _height ), _tmpTexture );
			break;
			case ALIGN_CENTER:
				// Centred on the point: a 40x20 frame at (100, 100) is drawn from (80, 90).
				GUI.DrawTexture( new Rect( _x - _width / 2 + ( m_flipped ? _width : 0) + _shiftX, _y - _height / 2 + _shiftY, m_flipped ? -_width : _width, _height ), _tmpTexture );
			break;			
			case ALIGN_CENTER_BOTTOM:
				// Centred horizontally with the bottom edge on _y.
				GUI.DrawTexture( new Rect( _x - _width / 2 + ( m_flipped ? _width : 0) + _shiftX, _y - _height  + _shiftY, m_flipped ? -_width : _width, _height ), _tmpTexture );
			break;
		}
	}
}
