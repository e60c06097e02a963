using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the application server at the given host and TCP port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string host, string port)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            OperationKnownTypes.AddTo(factory.Endpoint.Contract);
        }

        public T Channel
        {
            get { return (T)new LostConnection(factory.CreateChannel(), factory.Endpoint.Binding.SendTimeout).GetTransparentProxy(); }
        }

        /// <summary>
        /// Mono's net.tcp channel reports a connection that the server closed as a TimeoutException
        /// long before the timeout, and later calls as an IOException; both are passed on as the
        /// CommunicationException that WCF raises for a lost connection, so callers can reconnect.
        /// </summary>
        private class LostConnection : RealProxy, IRemotingTypeInfo
        {
            private readonly T channel;
            private readonly TimeSpan timeout;

            public LostConnection(T channel, TimeSpan timeout) : base(typeof(T))
            {
                this.channel = channel;
                this.timeout = timeout;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.IsInstanceOfType(channel);
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                DateTime start = DateTime.UtcNow;
                try
                {
                    object result = call.MethodBase.Invoke(channel, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    Exception error = ex.InnerException;
                    if (error is IOException || (error is TimeoutException && DateTime.UtcNow - start < timeout))
                    {
                        error = new CommunicationException(error.Message, error);
                    }
                    return new ReturnMessage(error, call);
                }
            }
        }
    }

    /// <summary>
    /// Makes each operation's serializer use that operation's own KnownTypes; Mono's formatter
    /// adds them only for async operations, so an object holding an object[] fails without it.
    /// </summary>
    public class OperationKnownTypes : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public OperationKnownTypes(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Concat(operation.KnownTypes).ToList());
        }

        public static void AddTo(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new OperationKnownTypes(operation));
            }
        }
    }
}
