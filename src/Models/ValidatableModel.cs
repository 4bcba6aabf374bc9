/*
 * Runs the DataAnnotations rules over a model and publishes the results through
 * INotifyDataErrorInfo. Validate rebuilds the whole error table in one pass and then raises
 * ErrorsChanged for every property that had or now has errors, so fields both gain and lose their
 * marks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using GalaSoft.MvvmLight;

namespace JalmeNo.Models
{
    /// <summary>
    /// Checks the DataAnnotations rules of a model on Validate and shows the errors through
    /// INotifyDataErrorInfo, so WPF marks each field that breaks a rule.
    /// </summary>
    public abstract class ValidatableModel : ObservableObject, INotifyDataErrorInfo
    {
        /// <summary>
        /// Maps a property name to its messages; a name with no errors has no key, which is what
        /// HasErrors counts.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public virtual bool HasErrors
        {
            get { return _errors.Count > 0; }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errors;
            // A null name is looked up as the empty string; a property without errors gives null
            // rather than an empty list.
            return _errors.TryGetValue(propertyName ?? string.Empty, out errors) ? errors : null;
        }

        public virtual void Validate()
        {
            var results = new List<ValidationResult>();
            // The final true makes the validator check every annotated property, not only Required
            // ones, so the length rules run.
            Validator.TryValidateObject(this, new ValidationContext(this), results, true);

            // The old keys are kept so properties whose errors have just gone are told to clear.
            var oldNames = _errors.Keys.ToList();
            _errors = results
                .SelectMany(r => r.MemberNames, (r, name) => new { name, r.ErrorMessage })
                .GroupBy(e => e.name)
                .ToDictionary(g => g.Key, g => g.Select(e => e.ErrorMessage).ToList());

            // Union drops duplicates, so a property that had and still has errors is raised once.
            foreach (string name in oldNames.Union(_errors.Keys))
                RaiseErrorsChanged(name);
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
