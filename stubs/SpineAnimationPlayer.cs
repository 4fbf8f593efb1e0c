// Stands in for the skeletal-animation renderer: it draws nothing and only keeps the animation and
// speed scale it was given.
using UnityEngine;

public class SpineAnimationPlayer : MonoBehaviour
{
    public AnimationType Animation { get; private set; }
    public float SpeedScale { get; private set; } = 1f;

    public void PlayAnimation(AnimationType type)
    {
        Animation = type;
    }

    public void SetSpeedScale(float scale)
    {
        SpeedScale = scale;
    }
}
