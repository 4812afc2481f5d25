using System;
using System.Collections.Generic;
using System.Linq;
using Eltatra.Validation.Spring;

namespace Eltatra.Models.ErrorHandling
{
    /// <summary>
    /// Collects the line errors found while reading one CSV file; thrown when there are any.
    /// </summary>
    public class CsvParserError : Exception
    {
        private readonly List<string> _lineErrors = new List<string>();

        /// <summary>
        /// Name of the file, used as context of each error.
        /// </summary>
        public string FileName { get; private set; }

        public CsvParserError(string fileName)
            : base(string.Format("The {0} file has errors.", fileName))
        {
            FileName = fileName;
        }

        public bool HasErrors
        {
            get { return _lineErrors.Count > 0; }
        }

        public void AddLineError(long lineNumber, string columnName, string message)
        {
            _lineErrors.Add(string.Format("Line {0}, {1}: {2}", lineNumber, columnName, message));
        }

        public void AddLineError(int lineNumber, string message)
        {
            _lineErrors.Add(string.Format("Line {0}: {1}", lineNumber, message));
        }

        public IEnumerable<RuleError> ToRuleErrorList()
        {
            return _lineErrors.Select(e =>
            {
                var error = new RuleError(null, e);
                error.Context = FileName;
                return error;
            }).ToList();
        }
    }
}
