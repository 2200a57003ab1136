using UnityEngine;

namespace AnimationOrTween 
{
	/// <summary>
	/// Direction that the tween is currently playing.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Signed values, so -1 and 1 can act as reverse and forward and 0 as toggle.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Determines whether the tween will be enabled or disabled when the animation finishes.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Same sign convention as Direction: -1 matches reverse, 1 matches forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Whether the tween will be enabled or disabled when the animation starts playing.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// 0 leaves the enabled state as it is.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}

	/// <summary>
	/// Specifies a cause-and-effect relationship between an action and a tween's state.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// Values without explicit numbers count up from 0, so adding entries in the middle shifts
		/// all later values.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
