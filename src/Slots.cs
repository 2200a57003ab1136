/// <summary>
/// Class Slots.
/// It's a component that have a reusable system part to show selectable slots in a scrollable vertical list with each own specific icon.
/// </summary>

using System;
using UnityEngine;
using UnityEngine.UI;

public class Slots : StateManagerNoMono {

    /// <summary>
    /// Tha main area of the component.
    /// </summary>
    Rect m_slotsArea;
    Rect m_slotsAreaDetection;
    Rect m_viewArea;
    /// <summary>
    /// Scroll offset captured at press, so that moves are applied relative to it and do not
    /// accumulate.
    /// </summary>
    int m_fixedYArea;
    bool m_stateScrollSlots;
    Vector2 m_mouseDownPosition;
    Vector2 m_mouseUpPosition;
    int m_xIni;
    int m_yIni;
    int m_widthSlot;
    int m_heightSlot;
    int m_totalHeight;
    int m_itemsHeight;
    int m_heightArrow;
    bool m_hasBeenMoved;

    Vector2 m_scrollPosition = Vector2.zero;
    int m_selectedSlot = -1;

    #region Initialization

    /// <summary>
    /// Initializes a new instance of the <see cref="Slots"/> class.
    /// </summary>
    /// <param name="_xIni">The x position in the screen</param>
    /// <param name="_yIni">The y position in the screen</param>
    /// <param name="_widthSlot">Width available of slot</param>
    /// <param name="_heightSlot">Height available of slot</param>
    /// <param name="_totalHeight">Height of all slots together</param>
    /// <param name="_heightArrow">Height of the arrows</param>
    public Slots (int _xIni, int _yIni, int _widthSlot, int _heightSlot, int _totalHeight, int _heightArrow) {
        m_xIni = _xIni;
        m_yIni = _yIni;
        m_widthSlot = _widthSlot;
        m_heightSlot = _heightSlot;
        m_totalHeight = _totalHeight;
        m_heightArrow = _heightArrow;

        // Default slots
        m_selectedSlot = 0;

        // Listen to the input events
        BasicController.Instance.BasicEvent += new BasicEventHandler(OnPressDownSlotEvent);
    }

    #endregion

    #region Public properties

    public int SelectedSlot {
        get {
            return m_selectedSlot;
        }
    }

    #endregion

    #region Destroy

    /// <summary>
    /// Destroy this instance.
    /// </summary>
    public void Destroy ()
    {
        // The handler is removed with a delegate to the same target and method. Delegate equality
        // matches on these, so the subscription made in the constructor is released.
        BasicController.Instance.BasicEvent -= new BasicEventHandler(OnPressDownSlotEvent);
    }

    #endregion

    #region Events

    void OnPressDownSlotEvent (string _nameEvent, params object[] _points)
    {
        // Move and up events are handled only after a press that started inside the detection
        // column.
        if (_nameEvent == "EVENT_MOUSE_DOWN") {
            OnFingerDown((Vector2)_points[0]);
        }

        if (_nameEvent == "EVENT_MOUSE_MOVE" && m_stateScrollSlots) {
            OnFingerMove((Vector2)_points[0]);
        }

        if (_nameEvent == "EVENT_MOUSE_UP" && m_stateScrollSlots) {
            OnFingerUp((Vector2)_points[0]);
        }
    }

    #endregion

    #region Input

    /// <summary>
    /// Return true if the position is inside of the detection area
    /// </summary>
    /// <param name="position">Position.</param>
    public bool Contains(Vector2 position)
    {
        return m_slotsAreaDetection.Contains(position);
    }

    public void OnFingerDown(Vector2 position)
    {
        // Input positions arrive with y measured from the bottom of the screen, so y is flipped to
        // GUI coordinates (top-down) before testing the detection column.
        if (m_slotsAreaDetection.Contains(new Vector2(position.x, Screen.height - position.y))) {
            m_stateScrollSlots = true;
            m_fixedYArea = (int)m_viewArea.y;
            m_mouseDownPosition = new Vector2(position.x, position.y);
        }
    }

    public void OnFingerMove(Vector2 position)
    {
        if (m_stateScrollSlots) {
            m_hasBeenMoved = true;
            
            // Check if have been move outside, if happen it stop scrolling
            if (!Contains(new Vector2(position.x, Screen.height - position.y))) {
                m_stateScrollSlots = false;
            }

            // Scrolling follows the drag from the offset captured at press. For example, an offset
            // of 40 with a press at y 300 and a move to y 360 gives 40 + 60 = 100.
            m_viewArea.y = m_fixedYArea + (position.y - m_mouseDownPosition.y);

            if (m_viewArea.y < 0) {
                m_viewArea.y = 0;
            }

            // The offset is kept in the range 0 to (m_itemsHeight - m_totalHeight). For example,
            // 10 items of height 60 give 600, and with a total height of 240 the maximum offset is
            // 360. When all items fit, the offset stays at 0.
            if (m_itemsHeight < m_totalHeight) {
                m_viewArea.y = 0;
            } else {
                if (m_viewArea.y > (m_itemsHeight - m_totalHeight)) {
                    m_viewArea.y = (m_itemsHeight - m_totalHeight);
                }
            }
        }
    }

    public void OnFingerUp(Vector2 position)
    {
        if (m_stateScrollSlots) {
            m_stateScrollSlots = false;
            m_hasBeenMoved = false;

            m_mouseUpPosition = new Vector2(position.x, position.y);

            // A release within half a slot height of the press counts as a tap, not a drag. With
            // m_heightSlot 60, the integer division gives 30, so any movement under 30 selects a
            // slot.
            if (Mathf.Abs(m_mouseDownPosition.y - m_mouseUpPosition.y) < m_heightSlot / 2) {
                // The tapped row is found by flipping y to GUI coordinates (top-down), adding the
                // scroll offset to the y relative to the top of the list, then dividing by the slot
                // height. For example, y 150 on a screen 400 high is 250 from the top, (250 - 100)
                // + 60 = 210, and 210 / 60 gives slot 3.
                int localY = (int)(Screen.height - position.y - m_yIni);

                localY += (int)m_viewArea.y;

                int slot = localY / m_heightSlot;

                if (slot >= 0 && slot < GameDataManager.Instance.ListActions.Length) {
                    SetSelectedSlot(slot);
                } else {
                    m_selectedSlot = -1;
                }     
            }
        }
    }

    /// <summary>
    /// The index is the row as drawn, the real index into ListActions. Only an action with
    /// Units &gt; 0 is selected; otherwise the selection is left unchanged. Index 0 also scrolls
    /// back to the top.
    /// </summary>
    public void SetSelectedSlot(int _selectedSlot)
    {
        if (_selectedSlot == 0) {
            m_viewArea.y = 0;
        }

        for (int n = 0; n < GameDataManager.Instance.ListActions.Length; n ++) {
            if (GameDataManager.Instance.ListActions[n].Units > 0) {
                if (n == _selectedSlot) {
                    m_selectedSlot = n;
                    GameDataManager.Instance.ActionSelected = n;
                }
            }
        }
    }

    #endregion

    #region Draw
    
    /// <summary>
    /// Draws the slots.
    /// </summary>
    /// <param name="_base">The base background.</param>
    /// <param name="_icons">The icons of the slots.</param>
    /// <param name="_iconSelection">The icon selection.</param>
    public void DrawSlots (Texture2D _base, Texture2D[] _icons, Texture2D _iconLocked, Texture2D _iconSelection, int _separation)
    {
        m_slotsArea = new Rect (m_xIni, m_yIni, m_widthSlot, m_totalHeight);

        // Detection covers the full screen height of the slot column, not only the visible list,
        // so a drag may start above or below it.
        m_slotsAreaDetection = new Rect (m_xIni, 0, m_widthSlot, Screen.height);

        GUI.BeginScrollView(m_slotsArea, m_scrollPosition, m_viewArea);

        int y = 0;

        // Recomputed on every draw. OnFingerMove clamps with it, so before the first draw it is 0
        // and dragging keeps the offset at 0.
        m_itemsHeight = GameDataManager.Instance.ListActions.Length * m_heightSlot;

        for (int n = 0; n < GameDataManager.Instance.ListActions.Length; n ++) {
            // The 5 pixels taken off the height leave a gap between slots.
            Rect slotArea = new Rect(0, y, m_widthSlot, m_heightSlot - 5);

            if (GameDataManager.Instance.ListActions[n].Units >= 0) {
                if (GUI.Button(slotArea, string.Empty)) {
                    // A button release that ends a drag is consumed and does not select anything.
                    if (m_hasBeenMoved) {
                        m_hasBeenMoved = false;
                        GUI.EndScrollView();
                        return;
                    } else {
                        GameDataManager.Instance.ActionSelected = GameDataManager.Instance.ListActions[n].Id;
                        GameDataManager.Instance.DestroySlots();
                    }
                }

                GUI.DrawTexture(slotArea, _icons[n]);

                if (GameDataManager.Instance.ActionSelected == n) {
                    GUI.DrawTexture(slotArea, _iconSelection);
                }

                // Entry 0 shows "*" in place of a count.
                string text = n == 0 ? "*" : "" + GameDataManager.Instance.ListActions[n].Units;
                FontsBitmaps.TexturedGUILabel(new Rect(slotArea.x + (0.05f * slotArea.width), 
                    slotArea.y + (0.68f * slotArea.height), 0.3f * slotArea.width, WorldEngine.Instance.HeightTextTiny), 
                    text, WorldEngine.Instance.FontGeneral, 
                    WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_MIDDLE);
            } else {
                if (GUI.Button(slotArea, string.Empty)) {
                    if (m_hasBeenMoved) {
                        m_hasBeenMoved = false;
                        GUI.EndScrollView();
                        return;
                    } else {
                        GameDataManager.Instance.DestroySlots();
                    }
                }

                GUI.DrawTexture(slotArea, _icons[n]);
                GUI.DrawTexture(slotArea, _iconLocked);
            }

            y += m_heightSlot;
        }

        GUI.EndScrollView();

        // Clamped again after drawing, so that the range holds even when the number of actions
        // changes.
        if (m_viewArea.y < 0) {
            m_viewArea.y = 0;
        }

        if (m_itemsHeight < m_totalHeight) {
            m_viewArea.y = 0;
        } else {
            if (m_viewArea.y > (m_itemsHeight - m_totalHeight)) {
                m_viewArea.y = (m_itemsHeight - m_totalHeight);
            }
        }
    }

    #endregion
}
