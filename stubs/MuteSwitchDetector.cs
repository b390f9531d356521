// Stand-in for the iOS mute-switch detector: only the field's type is used.
public class MuteSwitchDetector : UnityEngine.MonoBehaviour { }
