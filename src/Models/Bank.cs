/*
 * Holds a bank: the path of a hex file, a compatibility flag and eight patches, each a validatable
 * model of its own. Validation is split between levels: the base class checks the bank's own
 * annotated property, HexPath, and the bank then walks its patches, so HasErrors and Validate both
 * go through the Patches array in order Patch0 to Patch7. Each setter raises PropertyChanged only
 * when the value actually changes.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace JalmeNo.Models
{
    /// <summary>
    /// The hex file and the eight patches that are written to the device together.
    /// </summary>
    public class Bank : ValidatableModel
    {
        private string _hexPath;
        /// <summary>
        /// When set, the tests' expected image writes 1 as the flag byte of each patch record and
        /// takes Pot2CompValue instead of Pot2Value; for example patch 3 then sends 99 rather than
        /// 200.
        /// </summary>
        private bool _eTap2HWCompatibility;
        /// <summary>
        /// Each patch starts as its own new instance, since Patches, HasErrors and Validate call
        /// into every entry.
        /// </summary>
        private Patch _patch0 = new Patch();
        private Patch _patch1 = new Patch();
        private Patch _patch2 = new Patch();
        private Patch _patch3 = new Patch();
        private Patch _patch4 = new Patch();
        private Patch _patch5 = new Patch();
        private Patch _patch6 = new Patch();
        private Patch _patch7 = new Patch();

        [Required(ErrorMessage = "Choose a hex file.")]
        public string HexPath
        {
            get { return _hexPath; }
            set
            {
                if (_hexPath != value)
                {
                    _hexPath = value;
                    RaisePropertyChanged("HexPath");
                }
            }
        }

        public bool eTap2HWCompatibility
        {
            get { return _eTap2HWCompatibility; }
            set
            {
                if (_eTap2HWCompatibility != value)
                {
                    _eTap2HWCompatibility = value;
                    RaisePropertyChanged("eTap2HWCompatibility");
                }
            }
        }

        public Patch Patch0
        {
            get { return _patch0; }
            set
            {
                // Patch defines no equality of its own, so this compares references: assigning the
                // same instance again raises nothing, while an equal copy does.
                if (_patch0 != value)
                {
                    _patch0 = value;
                    RaisePropertyChanged("Patch0");
                }
            }
        }

        public Patch Patch1
        {
            get { return _patch1; }
            set
            {
                if (_patch1 != value)
                {
                    _patch1 = value;
                    RaisePropertyChanged("Patch1");
                }
            }
        }

        public Patch Patch2
        {
            get { return _patch2; }
            set
            {
                if (_patch2 != value)
                {
                    _patch2 = value;
                    RaisePropertyChanged("Patch2");
                }
            }
        }

        public Patch Patch3
        {
            get { return _patch3; }
            set
            {
                if (_patch3 != value)
                {
                    _patch3 = value;
                    RaisePropertyChanged("Patch3");
                }
            }
        }

        public Patch Patch4
        {
            get { return _patch4; }
            set
            {
                if (_patch4 != value)
                {
                    _patch4 = value;
                    RaisePropertyChanged("Patch4");
                }
            }
        }

        public Patch Patch5
        {
            get { return _patch5; }
            set
            {
                if (_patch5 != value)
                {
                    _patch5 = value;
                    RaisePropertyChanged("Patch5");
                }
            }
        }

        public Patch Patch6
        {
            get { return _patch6; }
            set
            {
                if (_patch6 != value)
                {
                    _patch6 = value;
                    RaisePropertyChanged("Patch6");
                }
            }
        }

        public Patch Patch7
        {
            get { return _patch7; }
            set
            {
                if (_patch7 != value)
                {
                    _patch7 = value;
                    RaisePropertyChanged("Patch7");
                }
            }
        }

        private Patch[] Patches
        {
            // A new array on every get, read from the properties, so a patch replaced through a
            // setter is the one checked.
            get { return new[] { Patch0, Patch1, Patch2, Patch3, Patch4, Patch5, Patch6, Patch7 }; }
        }

        /// <summary>
        /// The bank has errors when it or any of its patches has one.
        /// </summary>
        public override bool HasErrors
        {
            // The base count covers only the bank's own properties, because the annotation checks
            // do not descend into the patch objects.
            get { return base.HasErrors || Patches.Any(p => p.HasErrors); }
        }

        public override void Validate()
        {
            base.Validate();
            // Each patch raises ErrorsChanged on itself, not on the bank, so a view bound to a
            // patch field sees its own errors.
            foreach (Patch patch in Patches)
                patch.Validate();
        }
    }
}
