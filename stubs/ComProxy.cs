// Stand-in for the COM objects Internet Explorer hands out through interfaces that their callers declare for themselves (privately, too): a proxy that casts to the interfaces it is named for and answers their methods by name from a plain object.
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace SHDocVw
{
    /// <summary>
    /// A transparent proxy that casts to each interface whose name it was given, wherever that
    /// interface is declared (IRemotingTypeInfo). A call runs the target's public method of the
    /// same name; out arguments come back through the ReturnMessage.
    /// </summary>
    class ComProxy : RealProxy, IRemotingTypeInfo
    {
        readonly object target;
        readonly string[] names;

        ComProxy(object target, string[] names) : base(typeof(MarshalByRefObject))
        {
            this.target = target;
            this.names = names;
        }

        public static object Wrap(object target, params string[] names) { return new ComProxy(target, names).GetTransparentProxy(); }

        /// <summary>The object behind a proxy that Wrap made.</summary>
        public static object Target(object proxy) { return ((ComProxy)RemotingServices.GetRealProxy(proxy)).target; }

        public string TypeName { get; set; }
        public bool CanCastTo(Type fromType, object o) { return Array.IndexOf(names, fromType.Name) >= 0; }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            object ret = target.GetType().GetMethod(call.MethodName).Invoke(target, args);
            return new ReturnMessage(ret, args, args.Length, call.LogicalCallContext, call);
        }
    }
}
