/*
 * Describes one challenge of a level: a type, a value whose meaning depends on the type, a done
 * flag and, for TROLLS goals, the list of troll entries already achieved. Pack and the string
 * constructor turn it into and back from one comma-separated line. CheckGoal reads WorldEngine's
 * counters for the current run and marks the goal done, after CheckDoors has limited most goal
 * types to runs that used the expected door.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GoalData
{
    // THese values are constant to know the type of Goal
    public const string GOAL_DOOR = "GOAL_DOOR";
    public const string GOAL_CHEST = "GOAL_CHEST";
    public const string GOAL_KILL = "GOAL_KILL";
    public const string GOAL_KILL_WEAPON = "GOAL_KILL_WEAPON";
    public const string GOAL_STEALTH = "GOAL_STEALTH";
    public const string GOAL_TIME = "GOAL_TIME";

    // THese values are constant to know how the player has died
    public const string TROLLS = "TROLLS"; //actually the only ones used are trolls


    public const int DIE_BY_FALL = 0;
    public const int DIE_BY_SPIKES = 1;
    public const int DIE_BY_BLOCK = 2;
    public const int DIE_BY_FIRE = 3;
    public const int DIE_BY_MINOTAUR = 4;
    public const int DIE_BY_WARLOCK = 5;
    public const int DIE_BY_ORC = 6;

    public string Type;		//the type of challenge
    /// <summary>
    /// Parsed as an int where used: the exit door for GOAL_DOOR, the time limit for GOAL_TIME, the
    /// required count for TROLLS, and the entry door in CheckDoors for the other types; it may be
    /// empty for the door checks.
    /// </summary>
    public string Value;		// the concrete data associated with a challenge, for example doorNumber, index of chest and so on
    public bool Done;		//  if the goal was completed

    /// <summary>
    /// Each entry is "id@type" as built by AddTroll; it must contain no comma, "*" or "&amp;",
    /// which Pack uses as separators.
    /// </summary>
    List<string> m_trollsDone = new List<string>(); //if its a trolls goal, specify type and how

    /// <summary>
    /// Initializes a new instance of the <see cref="GoalData"/> class.
    /// this construct is used internally by the copy method
    /// </summary>
    /// <param name="_type">_type.</param>
    /// <param name="_value">_value.</param>
    /// <param name="_done">If set to <c>true</c> _done.</param>
    /// <param name="_trollsDone">_trolls done.</param>
    public GoalData(string _type, string _value, bool _done, List<string> _trollsDone)
    {
        Type = _type;
        Value = _value;
        Done = _done;
        // The list is copied item by item, so the new goal does not share the caller's list.
        for (int i = 0; i < _trollsDone.Count; i++)
        {
            m_trollsDone.Add(_trollsDone[i]);
        }
    }

    /// <summary>
    /// inits the goal instance with its unpack from a string
    /// </summary>
    /// <param name="_data">_data.</param>
    public GoalData(string _data)
    {
        // On a malformed string only the error is logged, leaving Type, Value and Done at their
        // defaults.
        UnPack(_data);
    }

    public List<string> TrollsList
    {
        get { return m_trollsDone; }
    }

    public int TotalTrolls
    {
        get
        {
            if (Type == TROLLS)
            {
                return int.Parse(Value);
            }
            return -1;
        }
    }

    /// <summary>
    /// Serialize the instance of Goal order separated by commas
    /// </summary>
    /// <returns>The serialization of Goal</returns>
    public string Pack()
    {
        // Example: a TROLLS goal with Value "3", not done, holding "a@4" and "b@1" packs as
        // "TROLLS,3,0,2*a@4&b@1".
        return Type + "," + Value + "," + (Done ? 1 : 0) + "," + PackTrollsDone();
    }

    string PackTrollsDone()
    {
        // The count comes first so UnPackTrollsDone knows how many entries to read; an empty list
        // packs as "0*".
        string pack = string.Empty + m_trollsDone.Count + "*";
        for (int i = 0; i < m_trollsDone.Count ; i++)
        {
            pack += m_trollsDone[i];
            if (i < m_trollsDone.Count - 1)
                pack += "&";
        }
        return pack;
    }

    void UnPack(string _data)
    {
        string[] data = _data.Split(new char[] { ',' });
        // Exactly four fields are required, so a comma inside Value or a troll entry makes the
        // line unreadable.
        if (data.Length != 4)
        {
            Debug.LogError("GoalData::UnPack::Error format data=" + data.Length + " is not 4 items::DATA=" + _data);
            return;
        }
        Type = data[0];
        Value = data[1];
        // Only 1 means done; any other number reads as not done.
        Done = int.Parse(data[2]) == 1 ? true : false;
        UnPackTrollsDone(data[3]);
    }

    void UnPackTrollsDone(string _data)
    {
        string[] data = _data.Split(new char[] { '*' });
        int numberTrolls = int.Parse(data[0]);
        // With a count of 0 the part after "*" is not read at all.
        if (numberTrolls > 0)
        {
            string str = data[1];
            string[] dataTrolls = str.Split(new char[] { '&' });
            for (int i = 0; i < numberTrolls; i++)
            {
                m_trollsDone.Add(dataTrolls[i]);
            }
        }
    }


    public bool AddTroll(string _id, int _type)
    {
        // The same id with a different type is a separate entry; a repeated pair is rejected and
        // returns false.
        string troll = _id + "@" + _type;
        bool isFound = false;
        for (int i = 0; i < m_trollsDone.Count; i++)
        {
            if (m_trollsDone[i].Equals(troll))
            {
                isFound = true;
            }
        }
        if (!isFound)
        {
            m_trollsDone.Add(troll);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Goes through the list-copying constructor, so a copy keeps its own troll list.
    /// </summary>
    public GoalData Copy()
    {
        return new GoalData(Type, Value, Done, m_trollsDone);
    }

    public string GetDescriptionComplete()
    {
        string description = "NO DESCRIPTION";
        switch (Type)
        {
            case GOAL_DOOR:
                description = "Challenge Door Complete";
                break;
            case GOAL_CHEST:
                description = "Challenge Chest Complete";
                break;
            case GOAL_KILL:
                description = "Challenge Kill Complete";
                break;
            case GOAL_KILL_WEAPON:
                description = "Challenge Kill Complete";
                break;
            case GOAL_STEALTH:
                description = "Challenge Stealth Complete";
                break;
            case GOAL_TIME:
                description = "Challenge Time Complete";
                break;
            case TROLLS:
                description = "Challenge Trolls Complete";
                break;
        }
        return description;
    }
    public string GetDescriptionChallenge()
    {
        string description = "NO DESCRIPTION";
        switch (Type)
        {
            case GOAL_DOOR:
                description = "Chanllege Door Complete";
                break;
            case GOAL_CHEST:
                description = "Get all the chests of the level";
                break;
            case GOAL_KILL:
                description = "Kill everyone without using any weapon";
                break;
            case GOAL_KILL_WEAPON:
                description = "Kill everyone in the level";
                break;
            case GOAL_STEALTH:
                description = "Do the level without being detected";
                break;
            case GOAL_TIME:
                description = "Do the level in less than " + Value + " s.";
                break;
            case TROLLS:
                description = "Troll creatures in " + m_trollsDone.Count + "/" + Value + " ways";
                break;
        }
        return description;
    }

    /// <summary>
    /// Fails when the run entered and left by the same door on a level with more than one door.
    /// Goals other than GOAL_DOOR and GOAL_TIME pass if Value names the entry door; otherwise any
    /// goal still passes when the level has one door or the run entered by door 0. Example: three
    /// doors and entry 2, a GOAL_CHEST with Value "2" passes, with Value "1" it fails.
    /// </summary>
    public bool CheckDoors()
    {
        // avoiding the idiot (me) mistake to have two doors var that r the same but with 0 and x value
        if (WorldEngine.Instance.InitialDoorEntry == WorldEngine.Instance.FinalDoorEntry && WorldEngine.Instance.TotalNumberDoors>1)
        {
            return false;
        }
        bool isCorrectEntry = false;
        switch (Type)
        {
            case GOAL_DOOR:
            case GOAL_TIME:
                break;
            default:
                if (Value.Length > 0 && WorldEngine.Instance.InitialDoorEntry == int.Parse(Value))
                {
                    isCorrectEntry = true;
                }
                break;
        }
        if (!isCorrectEntry)
        {
            if (WorldEngine.Instance.TotalNumberDoors > 1 && WorldEngine.Instance.InitialDoorEntry != 0)
            {
                return false;

            }
        }
        return true;
    }

    public bool DisplayableGoal()
    {
        return true;
    }

    /// <summary>
    /// Checks its goal completition.
    /// </summary>
    /// <returns>if the target of the goal has been completed returns true</returns>
    public bool CheckGoal(bool _doorReached)
    {

        // Returns true only on the call that sets Done, so callers see each completion once.
        if (Done)
            return false;

        // TROLLS goals skip the door rule.
        if (!CheckDoors() && Type != TROLLS)
            return false;

        switch (Type)
        {
            case GOAL_DOOR:
                // Needs entry by door 0 and exit by another door; an empty Value accepts any such
                // exit, otherwise the exit must equal Value.
                if (WorldEngine.Instance.InitialDoorEntry == 0 && WorldEngine.Instance.FinalDoorEntry != 0)
                {
                    if (Value.Length > 0)
                    {
                        if (WorldEngine.Instance.FinalDoorEntry == int.Parse(Value))
                        {
                            Done = true;
                        }
                    }
                    else
                    {
                        Done = true;
                    }
                }
                break;
            case GOAL_CHEST:
                // A level that starts with no chests can never complete this goal.
                if (WorldEngine.Instance.InitialNumberChests != 0 &&
                   WorldEngine.Instance.InitialNumberChests == WorldEngine.Instance.OpenedNumberChests)
                {
                    Done = true;
                }
                break;
            case GOAL_KILL:
                if (WorldEngine.Instance.EnemiesInitialNumber != 0 &&
                    WorldEngine.Instance.EnemiesInitialNumber == WorldEngine.Instance.EnemiesKilledWithoutWeapon)
                {
                    Done = true;
                }
                break;
            case GOAL_KILL_WEAPON:
                if (WorldEngine.Instance.EnemiesInitialNumber != 0 &&
                   WorldEngine.Instance.EnemiesInitialNumber == WorldEngine.Instance.EnemiesKilledWeapon)
                {
                    Done = true;
                }
                break;
            case GOAL_STEALTH:
                // Stealth, time and trolls goals are judged only when _doorReached is true; before
                // that they return false without changing Done.
                if (!_doorReached)
                    return false;
                if (!WorldEngine.Instance.HasPlayerBeenDetected &&
                    WorldEngine.Instance.EnemiesKilledWithoutWeapon == 0 &&
                    WorldEngine.Instance.EnemiesKilledWeapon == 0)
                {
                    Done = true;
                }
                break;
            case GOAL_TIME:
                if (!_doorReached)
                    return false;
                // Strictly less: with Value "60" a time of 60 fails and 59 passes.
                if (WorldEngine.Instance.TotalTimeCompleteLevel < int.Parse(Value))
                {
                    Done = true;
                }
                break;
            case TROLLS:
                if (!_doorReached)
                    return false;
                // Met once the stored troll entries reach Value, e.g. 3 entries against "3".
                if (m_trollsDone.Count >= int.Parse(Value))
                {
                    Done = true;
                }
                break;
        }

        return Done;
    }

}
