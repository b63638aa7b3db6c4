/*
 * Checks generated SCIDs through TestAdapter.Validate, which uses the default service provider
 * identity, and the first error code that each malformed SCID gives.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvafen.ScriptExchange.Common;
using Dorvafen.ScriptExchange.DataContracts;
using Xunit;

namespace Dorvafen.ScriptExchangeAdapter.Tests
{
    public class ScidTests
    {
        private static readonly TestAdapter Adapter = ServiceHosts.Adapter;

        /// <summary>
        /// Asserts that validation fails, then keeps only the first error code even when several
        /// are reported.
        /// </summary>
        private static string FirstError(string scid, string messageType)
        {
            List<OperationError> errors;
            Assert.False(Adapter.Validate(scid, messageType, out errors));
            return errors.First().Code;
        }

        [Fact]
        public void GeneratedScidValidates()
        {
            string scid = Adapter.GenerateSCID();
            List<OperationError> errors;

            Assert.Equal(18, scid.Length);
            Assert.StartsWith("A12345", scid);
            Assert.True(Adapter.Validate(scid, "DORVAFEN001", out errors));
            Assert.Empty(errors);
        }

        [Fact]
        public void ValidateScidReportsEachFault()
        {
            string scid = Adapter.GenerateSCID();
            char check = scid[17];
            // Replaces the last character with X, or with 0 when it already is X, so the check
            // character always differs.
            string wrongCheck = scid.Substring(0, 17) + (check == 'X' ? '0' : 'X');

            // A 17-character SCID gives E99013 and a wrong check character gives E99014. A B
            // prefix gives E99011, and entity 54321 in place of 12345 gives E99012.
            Assert.Equal(ErrorCodes.E99013, FirstError(scid.Substring(0, 17), "DORVAFEN002"));
            Assert.Equal(ErrorCodes.E99014, FirstError(wrongCheck, "DORVAFEN002"));
            Assert.Equal(ErrorCodes.E99011, FirstError("B" + scid.Substring(1), "DORVAFEN001"));
            Assert.Equal(ErrorCodes.E99012, FirstError("A54321" + scid.Substring(6), "DORVAFEN001"));
        }
    }
}
