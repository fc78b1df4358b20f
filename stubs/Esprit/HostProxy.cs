// Plain stand-in of the CAM host: plays COM's part between the host's objects and the add-in.
namespace EspritHost
{
    using System;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;

    /// <summary>
    /// The add-in declares the host's interfaces as its own embedded interop types, which only
    /// COM's type equivalence would join to the host's. As IDispatch does, this proxy hands each
    /// call to the host object's public member of the same name; "add_X" adds the handler to the
    /// object's delegate property X. Host objects returned are wrapped in turn.
    /// </summary>
    public class HostProxy : RealProxy, IRemotingTypeInfo
    {
        private readonly object target;

        private HostProxy(object target)
            : base(typeof(MarshalByRefObject))
        {
            this.target = target;
        }

        public string TypeName { get; set; }

        public static object Wrap(object target)
        {
            return target != null && target.GetType().Assembly == typeof(HostProxy).Assembly
                ? new HostProxy(target).GetTransparentProxy()
                : target;
        }

        public bool CanCastTo(Type fromType, object o) => true;

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            object result = null;
            try
            {
                if (call.MethodName.StartsWith("add_"))
                {
                    PropertyInfo handlers = this.target.GetType().GetProperty(call.MethodName.Substring(4));
                    handlers.SetValue(this.target, Delegate.Combine((Delegate)handlers.GetValue(this.target), (Delegate)args[0]));
                }
                else
                {
                    result = this.target.GetType().GetMethod(call.MethodName).Invoke(this.target, args);
                }
            }
            catch (TargetInvocationException ex)
            {
                return new ReturnMessage(ex.InnerException, call);
            }

            return new ReturnMessage(Wrap(result), args, args.Length, call.LogicalCallContext, call);
        }
    }
}
