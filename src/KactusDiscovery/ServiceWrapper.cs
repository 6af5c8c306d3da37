using System;
using System.Collections.Generic;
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
            Channel = factory.CreateChannel();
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
