/*
 * Defines the result data contracts: a named ping outcome, an adapter version record, and an
 * operation result holding a status and a list of errors. It also defines the ServiceFault carried
 * inside FaultException<ServiceFault>. Order values fix the element order in the XML, and the
 * enums serialize only their EnumMember values.
 */
namespace Dorvafen.ScriptExchange.DataContracts
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract(Namespace = DataContractNamespace.Value)]
    public class PingResult
    {
        /// <summary>
        /// The data contract serializer builds these types without calling a constructor, so this
        /// and the other constructors serve only code that creates the objects directly.
        /// </summary>
        public PingResult(string name, bool isSuccessful)
        {
            Name = name;
            IsSuccessful = isSuccessful;
        }

        [DataMember(Order = 0)]
        public string Name { get; set; }

        [DataMember(Order = 1)]
        public bool IsSuccessful { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Value)]
    public enum PingResultType
    {
        [EnumMember] Success,
        [EnumMember] SuccessToFailure
    }

    [DataContract(Namespace = DataContractNamespace.Value)]
    public class AdapterVersion
    {
        [DataMember(Order = 0)]
        public string AssemblyName { get; set; }

        [DataMember(Order = 1)]
        public string VersionNo { get; set; }

        [DataMember(Order = 2)]
        public bool IsInherited { get; set; }

        [DataMember(Order = 3)]
        public string BaseVersionNo { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Value)]
    public class OperationResult
    {
        [DataMember(Order = 0)]
        public OperationResultType Status { get; set; }

        /// <summary>
        /// ErrorList is never created here, so a new result, or a received one without the element,
        /// holds null rather than an empty list.
        /// </summary>
        [DataMember(Order = 1)]
        public List<OperationError> ErrorList { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Value)]
    public enum OperationResultType
    {
        [EnumMember] Succeeded,
        [EnumMember] Failed
    }

    [DataContract(Namespace = DataContractNamespace.Value)]
    public class OperationError
    {
        public OperationError(string code, string description)
        {
            Code = code;
            Description = description;
        }

        [DataMember(Order = 0)]
        public string Code { get; set; }

        [DataMember(Order = 1)]
        public string Description { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Value)]
    public class ServiceFault
    {
        /// <summary>
        /// ExceptionHelper passes the exception's full text, or an empty string, as detail, and the
        /// service enum's name as serviceName.
        /// </summary>
        public ServiceFault(string code, string description, string detail, string serviceName)
        {
            Code = code;
            Description = description;
            Detail = detail;
            ServiceName = serviceName;
        }

        [DataMember(Order = 0)]
        public string Code { get; set; }

        [DataMember(Order = 1)]
        public string Description { get; set; }

        [DataMember(Order = 2)]
        public string Detail { get; set; }

        [DataMember(Order = 3)]
        public string ServiceName { get; set; }
    }
}
