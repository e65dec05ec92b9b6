/*
 * Appends delimited text records to one file, which is opened in append mode when the logger is
 * built and stays open until Close. Each record is a sequence of strings joined with the separator
 * and written as one line. The strings are either supplied directly or produced by an ICsvLogAble
 * from FormatCulture and the chosen DetailLevel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Threading;
using PropertyChanged;

namespace Brirorex.IO
{
    public class CsvLogger : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected string _seperator;
        public string Seperator
        {
            get { return _seperator; }
            protected set
            {
                if (string.Equals(_seperator, value, StringComparison.Ordinal))
                    return;

                _seperator = value;
                this.OnPropertyChanged("Seperator");
            }
        }
        protected string _fullFilePath;
        public string FullFilePath
        {
            get { return _fullFilePath; }
            protected set
            {
                if (string.Equals(_fullFilePath, value, StringComparison.Ordinal))
                    return;

                _fullFilePath = value;
                this.OnPropertyChanged("FullFilePath");
            }
        }
        protected System.Globalization.CultureInfo _formatCulture;
        public System.Globalization.CultureInfo FormatCulture
        {
            get { return _formatCulture; }
            protected set
            {
                if (Equals(_formatCulture, value))
                    return;
                _formatCulture = value;
                this.OnPropertyChanged("FormatCulture");
            }
        }

        private StreamWriter writer=null;
        /// <summary>
        /// Full unless changed; it is passed to each ICsvLogAble when it builds its fields.
        /// </summary>
        private CsvDetailLevel _detailLevel = CsvDetailLevel.Full;
        public CsvDetailLevel DetailLevel
        {
            get { return _detailLevel; }
            set
            {
                if (_detailLevel == value)
                    return;
                _detailLevel = value;
                this.OnPropertyChanged("DetailLevel");
            }
        }

        public CsvLogger(string fullFilePath, string seperator = ";")
        {
            FullFilePath = fullFilePath;
            Seperator = seperator;
            // Invariant culture is handed to ICsvLogAble.ToCsv, so formatting there does not
            // depend on the machine's regional settings.
            FormatCulture = System.Globalization.CultureInfo.InvariantCulture;
            // Append mode creates the file if it is missing and keeps earlier content.
            writer = new StreamWriter(FullFilePath, true);
        }

        /// <summary>
        /// Flushing before closing writes any buffered records. A later Log call throws inside Log,
        /// where the error is only printed.
        /// </summary>
        public void Close()
        {
            if (writer != null)
            {
                writer.Flush();
                writer.Close();
            }
        }

        public void Log(ICsvLogAble logElement)
        {
            Log(logElement.ToCsv(FormatCulture, DetailLevel));
        }

        public void Log(IEnumerable<string> dataElements)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                bool first = true;
                foreach (string item in dataElements)
                {
                    // The separator goes only between items. For example, ["1", "2.5", "x"] with
                    // ";" gives "1;2.5;x", and an empty sequence writes an empty line. Items are
                    // appended unchanged.
                    if (!first)
                        stringBuilder.Append(Seperator);
                    stringBuilder.Append(item);

                    first = false;
                }

                writer.WriteLine(stringBuilder.ToString());
            }catch(Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }
    }
}
