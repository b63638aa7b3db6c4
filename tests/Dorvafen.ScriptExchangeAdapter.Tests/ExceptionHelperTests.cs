/*
 * ExecuteExceptionPolicy is expected to hand back a FaultException<ServiceFault> as the same
 * instance. Any other exception is wrapped in a new fault with the given code and message, and the
 * original message is kept in its Detail.
 */
using System;
using System.ServiceModel;
using Dorvafen.ScriptExchange.Common;
using Dorvafen.ScriptExchange.Common.Utilities;
using Dorvafen.ScriptExchange.DataContracts;
using Xunit;

namespace Dorvafen.ScriptExchangeAdapter.Tests
{
    public class ExceptionHelperTests
    {
        [Fact]
        public void FaultIsPassedOnAndOtherErrorsAreWrappedWithTheGivenCode()
        {
            var fault = new FaultException<ServiceFault>(new ServiceFault("E10001", "refused", "detail", "Gateway"));
            Assert.Same(fault, ExceptionHelper.ExecuteExceptionPolicy(fault, ErrorCodes.E99006, ErrorMessages.E99006));

            var wrapped = Assert.IsType<FaultException<ServiceFault>>(
                ExceptionHelper.ExecuteExceptionPolicy(new TimeoutException("no answer"), ErrorCodes.E99022, ErrorMessages.E99022));
            Assert.Equal(ErrorCodes.E99022, wrapped.Detail.Code);
            Assert.Equal(ErrorMessages.E99022, wrapped.Detail.Description);
            Assert.Contains("no answer", wrapped.Detail.Detail);
        }
    }
}
