using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel to the application server listening at
    /// net.tcp://host:port/ followed by the contract's name. The binding has no security,
    /// because callers hand no credentials.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(
                new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            OperationKnownTypes.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Hands each operation's own known types to its serializers. Mono builds the serializers
    /// of a synchronous operation without them, so an object[] carried in an object parameter
    /// would be refused.
    /// </summary>
    public class OperationKnownTypes : DataContractSerializerOperationBehavior
    {
        private OperationDescription operation;

        public OperationKnownTypes(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
        }

        /// <summary>
        /// Puts this behavior in place of the default serializer behavior of every operation of
        /// the endpoint. Call it before the channel or the host is opened.
        /// </summary>
        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new OperationKnownTypes(operation));
            }
        }
    }
}
