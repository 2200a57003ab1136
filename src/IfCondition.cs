/*
 * Parses a comma-separated condition of five fields (joining word, actor, property, comparison,
 * value) and evaluates it against an actor on demand. The constructor resolves the actor and maps
 * the property and comparison tokens to integer codes. Any malformed field logs an error and
 * leaves the condition uninitialised, so Check then returns false. Numeric values are parsed on
 * the first Check and cached in fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IfCondition {
    public const int PROPERTY_STATE = 0;
    public const int PROPERTY_POSITION = 1;
    public const int PROPERTY_LIFE = 2;
    public const int PROPERTY_COMPLETE_ACTIONS = 3;



    public const int COMPARE_EQUAL = 0;
    public const int COMPARE_BIGGER = 1;
    public const int COMPARE_SMALLER = 2;
    public const int COMPARE_DIFFERENT = 3;
    public const int COMPARE_MODULE = 4;

    /// <summary>
    /// Stays true only when the field count is wrong, because the first field is read before the
    /// property and comparison are validated.
    /// </summary>
    bool m_andOperator = true;


    Actor m_actor;
    int m_property;
    int m_compare;
    string m_value;
    /// <summary>
    /// Set only as the last step of the constructor, after every field has been accepted; Check
    /// refuses to evaluate without it.
    /// </summary>
    bool m_inited;


    /// <summary>
    /// -1 marks the value as not yet parsed, so it is filled on the first Check. A configured value
    /// of -1 is parsed again on each call.
    /// </summary>
    int m_finalValue = -1;
    /// <summary>
    /// Holds the divisor for the % comparison, taken from the text before '#'.
    /// </summary>
    int m_finalModule = -1;


    static Dictionary<string, int> legacyActions = new Dictionary<string, int>() {
        { "ACTION_ATTACK",    ActionsManager.ACTION_ATTACK},
        { "ACTION_BOMB",    ActionsManager.ACTION_BOMB},
        { "ACTION_SPECIAL",    ActionsManager.ACTION_SPECIAL},
        { "ACTION_WALK",    ActionsManager.ACTION_WALK},
        { "ACTION_DODGE",    ActionsManager.ACTION_DODGE},
     };


    static Dictionary<string, int> actions = new Dictionary<string, int>() {
        { "ACTION_ATTACK",    (int)eActionType.FORMATION_ATTACK},
        { "ACTION_BOMB",    (int)eActionType.SKELETON_BOMB},
        { "ACTION_SPECIAL", (int)eActionType.SKELETON_SUICIDE},
        { "ACTION_WALK",    (int)eActionType.FORMATION_WALK},
     };
    /// <summary>
    /// Example: "AND,OWN,LIFE,==,0" gives the AND flag, the passed actor, PROPERTY_LIFE,
    /// COMPARE_EQUAL and the raw value "0". Tokens are not trimmed, so they must match exactly,
    /// spaces and case included.
    /// </summary>
    public IfCondition(Actor _actor, string _data) {
        string[] data = _data.Split(',');

        if (data.Length != 5) {
            Debug.LogError("Condition::Error parameters!=5. Number of parameters(" + data.Length + ")=" + _data);
            return;
        }

        if (data[0] == "AND") {
            m_andOperator = true;
        } else {
            m_andOperator = false;
        }

        // "OWN" means the actor given to the constructor; any other token is looked up by name on
        // the game board, and Check handles a null actor separately for each property.
        if (data[1] == "OWN") {
            m_actor = _actor;
        } else {
            m_actor = WorldEngine.Instance.MyGameBoard.GetActor(data[1]);
        }

        m_property = -1;
        switch (data[2]) {
            case "STATE":
                m_property = PROPERTY_STATE;
                break;
            case "POSITION":
                m_property = PROPERTY_POSITION;
                break;

            case "LIFE":
                m_property = PROPERTY_LIFE;
                break;

            case "COMPLETE_ACTIONS":
                m_property = PROPERTY_COMPLETE_ACTIONS;
                break;
        }
        if (m_property == -1) {
            Debug.LogError("Condition::Property not found(" + data[2] + ")");
            return;
        }

        m_compare = -1;
        switch (data[3]) {
            case "==":
                m_compare = COMPARE_EQUAL;
                break;
            case ">":
                m_compare = COMPARE_BIGGER;
                break;
            case "<":
                m_compare = COMPARE_SMALLER;
                break;
            case "!=":
                m_compare = COMPARE_DIFFERENT;
                break;
            case "%":
                m_compare = COMPARE_MODULE;
                break;
        }

        if (m_compare == -1) {
            Debug.LogError("Condition::Compare not found(" + data[3] + ")");
            return;
        }

        // Kept as raw text because its meaning depends on the property: a state name, a number, or
        // a divisor#remainder pair.
        m_value = data[4];
        m_inited = true;
    }

    public bool AndOperator {
        get {
            return m_andOperator;
        }
    }

    /// <summary>
    /// After this call Check sees no actor, so for example LIFE == 0 and COMPLETE_ACTIONS == 0
    /// become true.
    /// </summary>
    public void Destroy() {
        m_actor = null;
    }

    /// <summary>
    /// Any property and comparison pair without a case below falls through to the final false.
    /// </summary>
    public bool Check() {
        if (!m_inited) {
            return false;
        }
        switch (m_property) {
            case PROPERTY_STATE:
                if (m_actor == null) {
                    return false;
                }
                switch (m_compare) {
                    case COMPARE_EQUAL:
                        // States are compared as strings against the raw configured value, with no
                        // parsing.
                        return (m_actor.StateName == m_value);
                    case COMPARE_DIFFERENT:
                        return (m_actor.StateName != m_value);
                }
                break;

            case PROPERTY_POSITION:
                if (m_actor == null) {
                    return false;
                }
                break;

            case PROPERTY_LIFE:
                // Parsing here rather than in the constructor means a non-numeric value throws
                // from int.Parse during the first Check.
                if (m_finalValue == -1) {
                    m_finalValue = int.Parse(m_value);
                }
                switch (m_compare) {
                    case COMPARE_EQUAL:
                        if (m_actor == null) {
                            // A missing actor counts as having life 0, so "== 0" holds when the
                            // actor is absent.
                            return (m_finalValue == 0);
                        } else {
                            return (m_actor.Life == m_finalValue);
                        }
                    case COMPARE_DIFFERENT:
                        if (m_actor == null) {
                            return false;
                        }
                        return (m_actor.Life != m_finalValue);
                }
                break;

            case PROPERTY_COMPLETE_ACTIONS:
                switch (m_compare) {
                    case COMPARE_EQUAL:
                        if (m_finalValue == -1) {
                            m_finalValue = int.Parse(m_value);
                        }
                        if (m_actor == null) {
                            // With no actor, the completed-action count is treated as 0.
                            return (int.Parse(m_value) == 0);
                        } else {
                            return (m_actor.CompleteActions == m_finalValue);
                        }

                    case COMPARE_DIFFERENT:
                        if (m_finalValue == -1) {
                            m_finalValue = int.Parse(m_value);
                        }

                        if (m_actor == null) {
                            return false;
                        } else {
                            return (m_actor.CompleteActions != m_finalValue);
                        }
                    // The value has the form "divisor#remainder"; for "3#1" the divisor is 3 and
                    // the remainder 1, so the check is true at 1, 4, 7 completed actions.
                    case COMPARE_MODULE:
                        if (m_finalValue == -1) {
                            string[] splittedValue = m_value.Split('#');
                            m_finalModule = int.Parse(splittedValue[0]);
                            m_finalValue = int.Parse(splittedValue[1]);
                        }
                        if (m_actor == null) {
                            return false;
                        }
                        return (m_actor.CompleteActions % m_finalModule == m_finalValue);
                }
                break;
        }

        return false;
    }

}
