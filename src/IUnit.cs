using UnityEngine;

/// <summary>
/// Contract for game units: per-frame logic, conveyor transport, burning and speed changes.
/// </summary>
public interface IUnit {
    // Events
    event DestroyFromListEventHandler ObjectDestroyed;

    GameObject Character { get; set; }
    int DirectionTransport { get; set; }
    bool IsTransportable { get; set; }
    bool IsSpeedModifier { get; set; }
    bool IsBurning { get; set; }
    float FactorSpeedModifier { get; set; }

    // Main functions
    void Init(string _id, Vector3 _pos, Vector3 _size, float _speed, string _type, string _states, string _data);
    void Logic();
    void Destroy();

    // Conveyor belt logic
    bool ApplyTransport(Vector3 _position, Vector3 _posmatrix, int _direction, float _factorSpeedTransport);
    /// <summary>
    /// Called when the unit arrives at its transport target.
    /// </summary>
    void GoalTransportReached();

    // Generic action if the unit support it
    void ApplyGenericAction(params object[] _list);

    // Generic burn temperature action
    void Burn();
}
