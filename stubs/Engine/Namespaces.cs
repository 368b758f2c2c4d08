// Stand-in for three UnityEngine namespaces that the scripts import but take nothing from; a
// namespace exists in a library only through a type, so each holds one empty internal class.
namespace UnityEngine.Networking { internal static class Empty { } }
namespace UnityEngine.SceneManagement { internal static class Empty { } }
namespace UnityEngine.UI { internal static class Empty { } }
