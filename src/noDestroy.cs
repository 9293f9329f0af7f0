using UnityEngine;

/// <summary>
/// Data kept across scenes on the object named "DontDestroyOnLoad": the reward this scene builds
/// for, the scene flags, the user and the campaign being played.
/// </summary>
public class noDestroy : MonoBehaviour {

    public RewardType reward;
    public bool to2D;
    public bool to3D;
    public bool toMulti3D;
    public User u;
    public Campaign c;
}
