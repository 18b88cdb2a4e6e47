/*
 * Component holding a constant framework key string for other code.
 */
using UnityEngine;

public class MobaFrameWorkSettings : MonoBehaviour
{
    public const string FrameworkKey = "YOUR_FRAMEWORK_KEY";
}
