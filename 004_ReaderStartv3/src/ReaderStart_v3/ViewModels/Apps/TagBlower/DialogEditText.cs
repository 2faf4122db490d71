/*
 * Backs a dialog that edits one string and offers groups of magic words read from the reader. When
 * the dialog is activated, it awaits a TagBlower GetMagicWords request. It parses the returned
 * bytes as XML into groups and their words, and publishes the list through MagicWordGroups for
 * binding. The dialog result is the edited Text on OK, or the text the dialog was opened with on
 * Cancel, so the caller receives a string either way.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ClassLibrary;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using RRU4DotNet;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.IO;
using System.Text;
using NLog;

namespace ReaderStartV3.ViewModels.Apps.TagBlower
{
    internal class DialogEditTextViewModel : DialogViewModel<string>
    {
        #region Felder

        private string _text;
        /// <summary>
        /// Copy of the constructor argument; edits never change it, and Cancel returns it.
        /// </summary>
        private readonly string _backUpText;

        private List<AppTagBlowerViewModel.MagicWordGroupClass> _magicWordGroups;
        /// <summary>
        /// Selection slot for the bound view; nothing in this class reads it.
        /// </summary>
        private AppTagBlowerViewModel.MagicWordGroupClass _magicWordGroup;

        #endregion

        #region Eigenschaften

        public string Text
        {
            get { return _text; }
            set
            {
                // Skips the change notification when the value is unchanged.
                if (_text == value)
                {
                    return;
                }
                _text = value;
                NotifyOfPropertyChange(nameof(Text));
            }
        }

        public List<AppTagBlowerViewModel.MagicWordGroupClass> MagicWordGroups
        {
            get { return _magicWordGroups; }
            set
            {
                _magicWordGroups = value;
                NotifyOfPropertyChange(nameof(MagicWordGroups));
            }
        }

        public AppTagBlowerViewModel.MagicWordGroupClass MagicWordGroup
        {
            get { return _magicWordGroup; }
            set
            {
                _magicWordGroup = value;
                NotifyOfPropertyChange(nameof(MagicWordGroup));
            }
        }

        #endregion

        #region Konstruktor

        public DialogEditTextViewModel(string text)
        {
            // Goes through the setter so bindings are notified; the same value is kept as the
            // backup for Cancel.
            Text = text;
            _backUpText = text;
        }

        #endregion

        #region private Methoden

        /// <summary>
        /// Builds a fresh list and assigns it to MagicWordGroups once at the end, so bindings see
        /// only the complete result. A failed reader check leaves that list empty. A parse
        /// exception stops parsing but keeps the groups and words already added.
        /// </summary>
        private async Task GetMagicWordsTask()
        {
            var magicWordGroups = new List<AppTagBlowerViewModel.MagicWordGroupClass>();
            var taskResult = await ReaderFunctions.TagBlowerTask(ReaderFunctions.EnumTagBlower.GetMagicWords);
            // Continues only when the reader reported no error code and no timeout, and then only
            // with ResultFlag NOERROR.
            if (taskResult is { ReaderErrorCode: default(tReaderErrorCode), Timeout: false })
            {
                if (taskResult is { ResultFlag: tResultFlag.NOERROR })
                {
                    if (taskResult.ResultData != null) 
                    {
                        try
                        {
                            using var memStream = new MemoryStream(taskResult.ResultData);
                            // A null resolver keeps the loader from fetching external resources
                            // referenced in the received XML.
                            var doc = new XmlDocument { XmlResolver = null };
                            doc.Load(memStream);

                            // Expected layout: TagBlowerConfiguration/Groups/Group with a Name
                            // attribute, then MagicWord elements, each with a Word child and an
                            // optional Values element.
                            var groupsNode = doc.SelectSingleNode("TagBlowerConfiguration/Groups");
                            if (groupsNode != null)
                            {
                                var groupNodes = groupsNode.SelectNodes("Group");
                                if (groupNodes != null)
                                {
                                    foreach (XmlNode groupNode in groupNodes)
                                    {
                                        var groupName = groupNode.Attributes?["Name"]?.InnerText;
                                        // Groups without a Name attribute are skipped. A named
                                        // group is added before its words, so it stays in the list
                                        // even if none of its words pass the checks below.
                                        if (groupName != null)
                                        {
                                            var magicWordGroup = new AppTagBlowerViewModel.MagicWordGroupClass (groupName);
                                            magicWordGroups.Add(magicWordGroup);

                                            var magicWordNodes = groupNode.SelectNodes("MagicWord");
                                            if (magicWordNodes != null)
                                            {
                                                foreach (XmlNode magicWordNode in magicWordNodes)
                                                {
                                                    // Missing attributes or nodes yield null strings,
                                                    // which Convert turns into false and 0. An absent
                                                    // Optional therefore means not optional, and an
                                                    // absent Type means value type 0. Non-numeric text
                                                    // throws and ends parsing through the catch below.
                                                    var magicWord = new AppTagBlowerViewModel.MagicWordClass
                                                    {
                                                        Optional = Convert.ToBoolean(magicWordNode.Attributes?["Optional"]?.InnerText),
                                                        Word = magicWordNode.SelectSingleNode("Word")?.InnerText,
                                                        ValueType = Convert.ToUInt32(magicWordNode.SelectSingleNode("Values")?.Attributes?["Type"]?.InnerText),
                                                        Default = magicWordNode.SelectSingleNode("Values")?.Attributes?["Default"]?.InnerText
                                                    };

                                                    var valuesNode = magicWordNode.SelectSingleNode("Values");
                                                    if (valuesNode != null)
                                                    {
                                                        // Type 1 reads a range as two entries tagged Min and
                                                        // Max, and a missing bound converts to 0. Type 2
                                                        // takes every Value child, with its Id, as a list of
                                                        // choices. Other types read no values here.
                                                        switch (magicWord.ValueType)
                                                        {
                                                            case 1:
                                                                magicWord.Values.Add((Convert.ToDouble(valuesNode.SelectSingleNode("Value[@Id=\"Min\"]")?.InnerText), "Min"));
                                                                magicWord.Values.Add((Convert.ToDouble(valuesNode.SelectSingleNode("Value[@Id=\"Max\"]")?.InnerText), "Max"));
                                                                break;
                                                            case 2:
                                                                var valueNodes = valuesNode.SelectNodes("Value");
                                                                if (valueNodes != null)
                                                                {
                                                                    foreach (XmlNode valueNode in valueNodes)
                                                                    {
                                                                        magicWord.Values.Add((Convert.ToDouble(valueNode.InnerText), valueNode.Attributes?["Id"]?.InnerText));
                                                                    }
                                                                }
                                                                break;
                                                        }
                                                    }

                                                    // Keeps a word only if a type-1 word has exactly its
                                                    // two range entries, a type-2 word has at least one
                                                    // value and a type-3 word has none; words of other
                                                    // types pass. Example: a type-1 word without a
                                                    // Values element has no entries and is dropped.
                                                    if (magicWord.ValueType != 1 || magicWord.Values.Count == 2)
                                                    {
                                                        if (magicWord.ValueType != 2 || magicWord.Values.Count > 0)
                                                        {
                                                            if (magicWord.ValueType != 3 || magicWord.Values.Count == 0)
                                                            {
                                                                magicWordGroup.MagicWords.Add(magicWord);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }
                }
                else
                {
                    var errorMessage = (taskResult.ResultData != null && taskResult.ResultData.Length > 0 ? (": " + Encoding.ASCII.GetString(taskResult.ResultData).TrimEnd(new[] { (char)0 })) : "");
                }
            }
            MagicWordGroups = magicWordGroups;
        }

        #endregion

        #region Methoden

        public void OK()
        {
            // Closes the dialog with the edited text as its result.
            TryClose(_text);
        }

        public void Cancel()
        {
            // Closes with the text the dialog was opened with, discarding any edits.
            TryClose(_backUpText);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Runs the reader request on each activation, replacing MagicWordGroups with a new
            // list.
            await GetMagicWordsTask();
        }

        #endregion
    }
}
