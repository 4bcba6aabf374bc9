/*
 * Holds one patch: a name, three pot names and four byte values, each raising PropertyChanged only
 * on a real change. The three name properties carry length rules that the base class checks on
 * Validate; the byte values need none, as their type already limits them to 0 to 255.
 */
using System.ComponentModel.DataAnnotations;

namespace JalmeNo.Models
{
    /// <summary>
    /// One patch of a bank. The length rules keep the patch's record 36 bytes long on the device.
    /// </summary>
    public class Patch : ValidatableModel
    {
        /// <summary>
        /// Names start empty rather than null, so a new patch passes validation and can be padded
        /// into its record straight away.
        /// </summary>
        private string _name = string.Empty;
        private string _pot1Name = string.Empty;
        private string _pot2Name = string.Empty;
        private string _pot3Name = string.Empty;
        private byte _pot1Value;
        private byte _pot2Value;
        private byte _pot2CompValue;
        private byte _pot3Value;

        /// <summary>
        /// Sixteen characters fill the name field of the record; in the tests' layout a record is 1
        /// leading byte, 16 name bytes, 1 flag byte, 15 pot name bytes and 3 value bytes, 36 in
        /// all.
        /// </summary>
        [StringLength(16, ErrorMessage = "The name takes at most 16 characters.")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Three pot names of at most 5 characters give the 15 pot name bytes; "Five!" passes and
        /// "Six!!!" fails.
        /// </summary>
        [StringLength(5, ErrorMessage = "A pot name takes at most 5 characters.")]
        public string Pot1Name
        {
            get { return _pot1Name; }
            set
            {
                if (_pot1Name != value)
                {
                    _pot1Name = value;
                    RaisePropertyChanged("Pot1Name");
                }
            }
        }

        [StringLength(5, ErrorMessage = "A pot name takes at most 5 characters.")]
        public string Pot2Name
        {
            get { return _pot2Name; }
            set
            {
                if (_pot2Name != value)
                {
                    _pot2Name = value;
                    RaisePropertyChanged("Pot2Name");
                }
            }
        }

        [StringLength(5, ErrorMessage = "A pot name takes at most 5 characters.")]
        public string Pot3Name
        {
            get { return _pot3Name; }
            set
            {
                if (_pot3Name != value)
                {
                    _pot3Name = value;
                    RaisePropertyChanged("Pot3Name");
                }
            }
        }

        /// <summary>
        /// No rule here: any byte value is valid.
        /// </summary>
        public byte Pot1Value
        {
            get { return _pot1Value; }
            set
            {
                if (_pot1Value != value)
                {
                    _pot1Value = value;
                    RaisePropertyChanged("Pot1Value");
                }
            }
        }

        public byte Pot2Value
        {
            get { return _pot2Value; }
            set
            {
                if (_pot2Value != value)
                {
                    _pot2Value = value;
                    RaisePropertyChanged("Pot2Value");
                }
            }
        }

        /// <summary>
        /// Sent in place of Pot2Value when the bank's compatibility flag is set, as the tests'
        /// expected image shows.
        /// </summary>
        public byte Pot2CompValue
        {
            get { return _pot2CompValue; }
            set
            {
                if (_pot2CompValue != value)
                {
                    _pot2CompValue = value;
                    RaisePropertyChanged("Pot2CompValue");
                }
            }
        }

        public byte Pot3Value
        {
            get { return _pot3Value; }
            set
            {
                if (_pot3Value != value)
                {
                    _pot3Value = value;
                    RaisePropertyChanged("Pot3Value");
                }
            }
        }
    }
}
