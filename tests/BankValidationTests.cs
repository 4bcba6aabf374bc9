/*
 * Checks that each broken rule shows on the model that owns the field, and that errors clear once
 * fixed and validated again.
 */
using System.Collections.Generic;
using JalmeNo.Models;
using Xunit;

namespace JalmeNo.Tests
{
    public class BankValidationTests
    {
        /// <summary>
        /// Names exactly at their limits, 16 and 5 characters, so this bank starts valid.
        /// </summary>
        private static Bank ValidBank()
        {
            var bank = new Bank { HexPath = "firmware.hex" };
            bank.Patch0.Name = "Sixteen letters!";
            bank.Patch0.Pot1Name = "Five!";
            return bank;
        }

        [Fact]
        public void EachRuleIsShownAtItsField()
        {
            Bank bank = ValidBank();
            bank.HexPath = "";
            bank.Patch2.Name = "Seventeen letters";
            bank.Patch5.Pot3Name = "Six!!!";
            var changed = new List<string>();
            bank.ErrorsChanged += (s, e) => changed.Add(e.PropertyName);

            bank.Validate();

            Assert.True(bank.HasErrors);
            // The bank's ErrorsChanged reports only its own properties; patch errors are raised on
            // the patches.
            Assert.Equal(new[] { "HexPath" }, changed);
            Assert.Single(bank.GetErrors("HexPath"));
            Assert.Single(bank.Patch2.GetErrors("Name"));
            Assert.Single(bank.Patch5.GetErrors("Pot3Name"));
            Assert.Null(bank.Patch5.GetErrors("Pot1Name"));
            Assert.False(bank.Patch0.HasErrors);

            // A patch's error alone makes the bank invalid, and errors go once they are mended.
            bank.HexPath = "firmware.hex";
            bank.Patch2.Name = "";
            // Patch5's pot name is still too long, so the bank stays invalid though its own field
            // is fine.
            bank.Validate();
            Assert.True(bank.HasErrors);
            Assert.Null(bank.GetErrors("HexPath"));
            bank.Patch5.Pot3Name = "";
            bank.Validate();
            Assert.False(bank.HasErrors);
        }
    }
}
