/*
 * Writes an error to the Windows event log and returns a FaultException<ServiceFault> for a WCF
 * caller. The four shorter overloads fill in the code, message, service name and policy, then call
 * the five-argument form. The policy only chooses the log entry type: Warning for
 * IOExceptionPolicy, Error otherwise. An exception that already is a FaultException<ServiceFault>
 * is logged but returned unchanged, so its own code survives.
 */
namespace Dorvafen.ScriptExchange.Common.Utilities
{
    using System;
    using System.Diagnostics;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts;

    public enum ExceptionPolicyName
    {
        Default,
        IOExceptionPolicy
    }

    /// <summary>
    /// Writes errors to the event log and turns them into the fault that a WCF caller receives
    /// </summary>
    public static class ExceptionHelper
    {
        public static Exception ExecuteExceptionPolicy(Exception exception)
        {
            return ExecuteExceptionPolicy(exception, ExceptionPolicyName.Default);
        }

        public static Exception ExecuteExceptionPolicy(Exception exception, ExceptionPolicyName policyName)
        {
            // Code and message come from the exception itself. For example, an IOException is
            // logged as "IOException - <its message>" under ServiceName.Default.
            return ExecuteExceptionPolicy(exception, exception.GetType().Name, exception.Message, ServiceName.Default, policyName);
        }

        public static Exception ExecuteExceptionPolicy(Exception exception, string code, string message)
        {
            return ExecuteExceptionPolicy(exception, code, message, ServiceName.ScriptExchange, ExceptionPolicyName.Default);
        }

        public static Exception ExecuteExceptionPolicy(string code, string message)
        {
            return ExecuteExceptionPolicy(null, code, message, ServiceName.ScriptExchange, ExceptionPolicyName.Default);
        }

        public static Exception ExecuteExceptionPolicy(Exception exception, string code, string message, ServiceName serviceName, ExceptionPolicyName policyName)
        {
            // a fault that already carries a code is passed on as it is
            var fault = exception as FaultException<ServiceFault>;
            // With no exception, the detail is empty, so the log entry and the fault carry only
            // the code and message.
            string detail = exception == null ? String.Empty : exception.ToString();

            // The service name is used as the event log source.
            EventLog.WriteEntry(serviceName.ToString(),
                String.Format("{0} - {1}\r\n{2}", code, message, detail),
                policyName == ExceptionPolicyName.IOExceptionPolicy ? EventLogEntryType.Warning : EventLogEntryType.Error);

            if (fault != null)
                return fault;

            var serviceFault = new ServiceFault(code, message, detail, serviceName.ToString());
            return new FaultException<ServiceFault>(serviceFault, new FaultReason(message));
        }
    }
}
