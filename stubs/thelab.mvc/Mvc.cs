// Stand-in for the thelab.mvc framework: an application object with a model, views and controllers below
// it. Notify calls OnNotification on every Controller in the application's hierarchy at once, with the
// sender as p_target.
using UnityEngine;

namespace thelab.mvc
{
    public class Element : MonoBehaviour
    {
        BaseApplication m_App;

        public BaseApplication app => m_App != null ? m_App : (m_App = FindObjectOfType<BaseApplication>());

        public void Notify(string p_event, params object[] p_data) => app.Notify(p_event, this, p_data);
    }

    public class Element<T> : Element where T : BaseApplication
    {
        public new T app => (T)base.app;
    }

    public class BaseApplication : Element
    {
        public void Notify(string p_event, Object p_target, params object[] p_data)
        {
            foreach (var c in GetComponentsInChildren<Controller>())
                if (c != null) c.OnNotification(p_event, p_target, p_data);
        }
    }

    public class BaseApplication<M, V, C> : BaseApplication where M : Element where V : Element where C : Element
    {
        M m_Model; V m_View; C m_Controller;
        public M model => m_Model != null ? m_Model : (m_Model = GetComponentInChildren<M>(true));
        public V view => m_View != null ? m_View : (m_View = GetComponentInChildren<V>(true));
        public C controller => m_Controller != null ? m_Controller : (m_Controller = GetComponentInChildren<C>(true));
    }

    public class Model : Element { }
    public class Model<T> : Model where T : BaseApplication { public new T app => (T)base.app; }
    public class View : Element { }
    public class View<T> : View where T : BaseApplication { public new T app => (T)base.app; }

    public class Controller : Element
    {
        public virtual void OnNotification(string p_event, Object p_target, params object[] p_data) { }
    }

    public class Controller<T> : Controller where T : BaseApplication { public new T app => (T)base.app; }
}
