// Stand-in for the traffic AI asset's car component (TSTrafficAI).
public class TSTrafficAI : UnityEngine.MonoBehaviour { }
