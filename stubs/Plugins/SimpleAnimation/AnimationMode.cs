// Stand-in for the game-modified SimpleAnimation's mode switch: the Animator (Mecanim) or SimpleAnimation's own states drive the pose.
public enum AnimationMode
{
    Mecanim,
    SimpleAnim
}
