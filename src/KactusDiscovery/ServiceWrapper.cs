using System;
using System.Collections.Generic;
using System.IO;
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
    /// Opens the session-bound channel to the application server: valueA is its host, valueB its
    /// port, and the address ends with the contract name less its leading I.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1)));
            KnownTypesBehavior.Apply(factory.Endpoint);
            Channel = (T)new CanalProxy(factory.CreateChannel(), factory.Endpoint.Binding.SendTimeout).GetTransparentProxy();
        }

        /// <summary>
        /// Mono reports a connection that the server has closed as a TimeoutException raised before
        /// the timeout, or as an IOException, where WCF raises the CommunicationException on which
        /// KAcRopue reconnects; this proxy over the channel raises that instead.
        /// </summary>
        class CanalProxy : RealProxy, IRemotingTypeInfo
        {
            readonly object canal;
            readonly TimeSpan timeout;

            public CanalProxy(object canal, TimeSpan timeout) : base(typeof(T))
            {
                this.canal = canal;
                this.timeout = timeout;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.IsInstanceOfType(canal);
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage llamada = (IMethodCallMessage)msg;
                object[] args = llamada.Args;
                DateTime inicio = DateTime.UtcNow;
                try
                {
                    object resultado = llamada.MethodBase.Invoke(canal, args);
                    return new ReturnMessage(resultado, args, args.Length, llamada.LogicalCallContext, llamada);
                }
                catch (TargetInvocationException ext)
                {
                    Exception error = ext.InnerException;
                    if (error is IOException || error is TimeoutException && DateTime.UtcNow - inicio < timeout)
                    {
                        error = new CommunicationException(error.Message, error);
                    }
                    return new ReturnMessage(error, llamada);
                }
            }
        }
    }

    /// <summary>
    /// Mono reads no [ServiceKnownType] and drops the known types of synchronous operations, so an
    /// object value that holds an object[] would not serialize: every operation gets it here, through
    /// the overload that Mono calls.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            List<Type> types = new List<Type>(knownTypes ?? new Type[0]);
            types.Add(typeof(object[]));
            return base.CreateSerializer(type, name, ns, types);
        }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
