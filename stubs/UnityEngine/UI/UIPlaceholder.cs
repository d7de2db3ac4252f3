// Stand-in for UnityEngine.UI (placeholder until the UI stand-in lands).
namespace UnityEngine.UI { internal class UIPlaceholder { } }
