using System;
using System.Reflection;

namespace WELRITO.Data.Params
{
    /// <summary>
    /// A listener held for a parameter (ParamBase.ParamValueChangedListener, Table2dParam.AddPageListener).
    /// With keepReferenceAlive the delegate is held; without it only a weak reference to its target is,
    /// and Target is null once that target has been collected.
    /// </summary>
    public class DelegateReference
    {
        private readonly Delegate _delegate;
        private readonly WeakReference _weakTarget;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
                throw new ArgumentNullException("delegate");

            if (keepReferenceAlive || @delegate.Target == null)
            {
                _delegate = @delegate;
            }
            else
            {
                _weakTarget = new WeakReference(@delegate.Target);
                _method = @delegate.Method;
                _delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (_delegate != null)
                    return _delegate;
                object target = _weakTarget.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}
