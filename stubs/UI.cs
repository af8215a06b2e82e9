// Stand-in for the Unity engine: the UI, TextMeshPro and scene-loading members that src/ calls.
namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => Engine.loading = sceneBuildIndex;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text = "";
        public bool interactable = true;
    }
}
