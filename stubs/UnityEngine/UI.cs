// Stand-in for the Unity engine's UI, events, scene and event-system namespaces: only what the save system uses.
// Nothing is drawn. Not Unity's code.
namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public enum ContentType { Standard, IntegerNumber, DecimalNumber }

        public string text = "";
        public ContentType contentType;
        public bool interactable = true;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Empty: only so that the namespace's using compiles.</summary>
    public class SceneManager { }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Empty: only so that the namespace's using compiles.</summary>
    public class EventSystem { }
}
