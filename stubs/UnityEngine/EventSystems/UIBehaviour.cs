// Stand-in for UnityEngine.EventSystems.UIBehaviour, the base of the UI components: the messages that
// the UI components and their subclasses override.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }
}
