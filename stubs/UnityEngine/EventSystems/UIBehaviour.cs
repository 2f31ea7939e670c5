// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (engine not available here).
namespace UnityEngine.EventSystems
{
    // Base of the UI components: Unity's lifecycle messages as protected virtuals so subclasses override them.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
