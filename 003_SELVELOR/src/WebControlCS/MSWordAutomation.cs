/*
 * Drives Microsoft Word through COM interop to open documents or create them from templates, run
 * find-and-replace over every story of a document, merge several files into one, and save or show
 * the result. One Word.Application and one current Word.Document are kept in fields, and the
 * status field records whether that document is usable. Initialize or Load must create the Word
 * instance before LoadTemplet or MergeDocument can use it. UnloadDocument and Close release the
 * COM objects and force garbage collection. Most methods catch exceptions, append the message and
 * date to a log file in the application's startup folder, and return false.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using Word = Microsoft.Office.Interop.Word;

namespace WebControlCS
{
       public  partial class MSWordAutomation
    {
           /// <summary>
           /// The running Word instance. It is created by Initialize or Load, and Close quits it
           /// and sets it to null.
           /// </summary>
           private Word.Application WebWordAutoword = null;
           /// <summary>
           /// The document that the parameterless operations work on. It is set by Load,
           /// LoadTemplet or MergeDocument.
           /// </summary>
           private Word.Document WebWordAutodoc = null;
           /// <summary>
           /// Passed by ref for every optional COM parameter that is left out, so that Word uses
           /// that parameter's default value.
           /// </summary>
           private object WebWordAutomissing = System.Reflection.Missing.Value;
           /// <summary>
           /// Guards UnloadDocument, Save, FindAndReplace, FindAndReplace_ClipBoard and
           /// ShowDocument, which act only while it is Loaded.
           /// </summary>
           private DocumentStatus WebWordAutol_Status = DocumentStatus.Unloaded;


        #region Public Members

        public MSWordAutomation()
        {
        }

        /// <summary>
        /// Runs on the finalizer thread when the object is collected. It quits Word through Close
        /// if the caller never did.
        /// </summary>
        ~MSWordAutomation()
        {
            Close();
        }

        /// <summary>
        /// Starts a new Word instance without closing any earlier one, so call it once before
        /// LoadTemplet or MergeDocument. Suppressing alerts keeps Word from opening dialogs that
        /// would block an unattended process.
        /// </summary>
        public void Initialize()
        {            
            WebWordAutoword = new Word.Application();

            WebWordAutoword.DisplayAlerts = Word.WdAlertLevel.wdAlertsNone;

            WebWordAutol_Status = DocumentStatus.Unloaded;

           
        }

        /// <summary>
        /// Closes and releases the current document, and does nothing unless the status is Loaded
        /// and a document exists. Word itself keeps running.
        /// </summary>
        public void UnloadDocument()
        {
            try
            {
                if (WebWordAutol_Status == DocumentStatus.Loaded && WebWordAutodoc != null)
                {
                    // All three arguments are omitted, so Word applies its default save-changes
                    // behaviour when it closes the document.
                    WebWordAutodoc.Close(ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing);
                    // The field still refers to the released object after this. The status is what
                    // keeps later calls from closing it a second time.
                    WebWordAutol_Status = DocumentStatus.Unloaded;                  

                    if (System.Runtime.InteropServices.Marshal.IsComObject(WebWordAutodoc))
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(WebWordAutodoc);

                    // Collecting and waiting for finalizers lets the .NET wrappers for ranges and
                    // selections release their COM references, so Word is not kept alive by them.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            catch (Exception ex)
            {
                // The log is opened in append mode. Each entry holds the method tag, the exception
                // message and the short date.
                var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                sw.Write("UnloadDocument:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                sw.Close();
                sw.Dispose();
                sw = null;
            }

        }


        /// <summary>
        /// Unloads the document first, then quits Word and releases it. Setting the field to null
        /// makes a second call, such as one from the finalizer, skip the quit step.
        /// </summary>
        public void Close()
        {
            try
            {
                UnloadDocument();

                if (WebWordAutoword != null)
                {
                    WebWordAutoword.Application.Quit(ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing);

                    if (System.Runtime.InteropServices.Marshal.IsComObject(WebWordAutoword))
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(WebWordAutoword);
                    WebWordAutoword = null;
                                      

                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            catch (Exception ex)
            {
                var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                sw.Write("Close:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                sw.Close();
                sw.Dispose();
                sw = null;
            }

        }


        /// <summary>
        /// Always replaces the Word instance: Close quits the current one and a new one is created
        /// for this file. Settings made in Initialize, such as the alert level, are not set again
        /// on this new instance. Returns false and logs if Word or the open call fails.
        /// </summary>
        public bool Load(string Filename)
        {
            // Close calls UnloadDocument again, but by then the status is Unloaded, so that second
            // call does nothing.
            UnloadDocument();           

            try
            {
                Close();
                WebWordAutoword = new Word.Application();

                // The interop Open method takes its arguments by ref as object, so the string is
                // boxed into a local variable.
                object filename = Filename;

                WebWordAutodoc = WebWordAutoword.Documents.Open(ref filename, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing);

                // Activating makes the opened document Word's active one. Calls that act on
                // Word.Application.Selection, such as MergeDocument, work on the active document.
                WebWordAutodoc.Activate();


                WebWordAutol_Status = DocumentStatus.Loaded;

                return true;
            }
            catch (Exception ex)
            {
                var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                sw.Write("Load:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                sw.Close();
                sw.Dispose();
                sw = null;
                return false;
            }
        }

        /// <summary>
        /// Creates a new document based on the template file and keeps the current Word instance.
        /// If Initialize or Load was never called, the null Word field throws, and the method logs
        /// and returns false.
        /// </summary>
        public bool LoadTemplet(string Filename)
        {
            UnloadDocument();
            try
            {
                object filename = Filename;
                // The arguments are: the template path, false so that a document rather than a
                // template is created, 0 as the document type, and true to make the new document
                // visible.
                object newTemplate = false;
                object docType = 0;
                object isVisible = true;

                WebWordAutodoc = WebWordAutoword.Documents.Add(ref filename, ref newTemplate, ref docType, ref isVisible);

                WebWordAutodoc.Activate();


                WebWordAutol_Status = DocumentStatus.Loaded;

                return true;
            }
            catch (Exception ex)
            {
                var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                sw.Write("LoadTemplet:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                sw.Close();
                sw.Dispose();
                sw = null;
                return false;
            }
        }

        /// <summary>
        /// Builds one document from the template, inserts each file in order at the selection, and
        /// saves the result as outputFilename in the given format. Unlike the other methods it logs
        /// and then rethrows. The merged document stays loaded afterwards. An empty file array
        /// saves the template-based document with nothing inserted.
        /// </summary>
        public void MergeDocument(string[] filesToMerge, string outputFilename, bool insertPageBreaks, string documentTemplate, Word.WdSaveFormat Webformat)
        {

            object documentTemplatetemp = (object)documentTemplate;
            object missing = System.Reflection.Missing.Value;
            object pageBreak = Word.WdBreakType.wdPageBreak; //*page break*/
            object outputFileNameTemp = (object)outputFilename;
            object formatTemp = (object)Webformat;  //*file format*/
            int totalFilesToMerge = filesToMerge.Length;
            // Counts the files inserted so far, so that no page break follows the last file. It is
            // advanced only when page breaks are on.
            int fileCtr = 1;
            UnloadDocument();

            try
            {                
                // Needs a running Word instance from Initialize or Load. The optional arguments
                // are left out, so Word creates a visible document of the default type.
                WebWordAutodoc = WebWordAutoword.Documents.Add(ref documentTemplatetemp, ref missing, ref missing, ref missing);

                WebWordAutol_Status = DocumentStatus.Loaded;


                // The selection belongs to the active document, which here is the one just added.
                // After each InsertFile it is placed after the inserted content, so each file is
                // appended after the one before.
                Word.Selection docSelection = WebWordAutoword.Selection;

                foreach (string fileNamedocSelection in filesToMerge)
                {
                    docSelection.InsertFile(fileNamedocSelection, ref missing, ref missing, ref missing, ref missing);

                    if (insertPageBreaks)
                    {
                        // Example with three files: after file 1, the counter is 1, which is not
                        // 3, so a break is inserted. After file 2 the counter is 2, so another
                        // break is inserted. After file 3 the counter is 3, so no break is
                        // inserted. The result has two breaks, one between each pair of files.
                        if (totalFilesToMerge != fileCtr)
                        {
                            docSelection.InsertBreak(ref pageBreak);
                        }
                        fileCtr++;
                    }
                }
                WebWordAutodoc.SaveAs(ref outputFileNameTemp, ref formatTemp,
                ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing);
              
            }
            catch (Exception ex)
            {
                var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                sw.Write("MergeDocument:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                sw.Close();
                sw.Dispose();
                sw = null;
                throw;
            }
          

        }//public void MergeDocument(string[] filesToMerge, string outputFilename, bool insertPageBreaks,string documentTemplate,Word.WdSaveFormat Webformat)

        /// <summary>
        /// Saves the current document to its existing path. It does nothing when no document is
        /// loaded, so the caller gets no sign that nothing was saved.
        /// </summary>
        public void Save()
        {
            if (WebWordAutol_Status == DocumentStatus.Loaded && WebWordAutodoc != null)
            {
                WebWordAutodoc.Save();
            }
        }

        /// <summary>
        /// The setter changes only the flag and does not load or unload anything. Setting Loaded
        /// with no document would let the guarded methods work on a null field.
        /// </summary>
        public DocumentStatus Status
        {
            get { return WebWordAutol_Status; }
            set { WebWordAutol_Status = value; }
        }

        /// <summary>
        /// Runs the replacement on each story of the current document, such as the main text,
        /// headers and footers. It returns true once at least one story has been processed, whether
        /// or not any text matched. It returns false when nothing is loaded.
        /// </summary>
        public bool FindAndReplace(string Find, string Replace, bool WebIsReplaceAll, bool Save)
        {
            bool result = false;

            if (WebWordAutol_Status == DocumentStatus.Loaded)
            {
                try
                {
                    foreach (Word.Range range in WebWordAutodoc.StoryRanges)
                    {
                        range.Find.Text = Find;
                        range.Find.Replacement.Text = Replace;
                        range.Find.Wrap = Word.WdFindWrap.wdFindContinue;
                        // wdReplaceAll replaces every match in the story, and wdReplaceOne
                        // replaces only the first match.
                        object replace = WebIsReplaceAll ? Word.WdReplace.wdReplaceAll : Word.WdReplace.wdReplaceOne;
                        range.Find.Execute(ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                           ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref replace, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing);
                        // When Save is true the document is saved once per story, not once at the
                        // end.
                        if (Save)
                        {
                            WebWordAutodoc.Save();
                        }
                        result = true;
                    }

                }
                catch (Exception ex)
                {
                    var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                    sw.Write("FindAndReplace1:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                    sw.Close();
                    sw.Dispose();
                    sw = null;
                }

            }

            return result;
        }

        /// <summary>
        /// Puts the current clipboard content in place of the first match of Find, then removes the
        /// remaining matches by replacing them with empty text. The clipboard is cleared after the
        /// paste, so only one match per story receives the content. Windows Forms clipboard access
        /// needs an STA thread.
        /// </summary>
        public bool FindAndReplace_ClipBoard(string Find, bool WebIsReplaceAll, bool Save)
        {
            bool result = false;

            if (WebWordAutol_Status == DocumentStatus.Loaded)
            {

                try
                {
                    foreach (Word.Range range in WebWordAutodoc.StoryRanges)
                    {
                        range.Find.Text = Find;
                        range.Find.Replacement.Text = "";
                        // This search passes no replace option, so it only locates text. On a
                        // match, Word narrows the range to the found text, which is the span that
                        // Select and Paste then replace.
                        if (range.Find.Execute(ref WebWordAutomissing,
                            ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                            ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                            ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                            ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                            ref WebWordAutomissing, ref WebWordAutomissing))
                        {
                            range.Select();
                            range.Paste();
                            Clipboard.Clear();
                        }
                        // Wrap is set only after the first search, so the first search of each
                        // story uses the Find object's existing wrap setting.
                        range.Find.Wrap = Word.WdFindWrap.wdFindContinue;
                        object replace = WebIsReplaceAll ? Word.WdReplace.wdReplaceAll : Word.WdReplace.wdReplaceOne;
                        range.Find.Execute(ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                           ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                           ref WebWordAutomissing, ref WebWordAutomissing, ref replace, ref WebWordAutomissing, ref WebWordAutomissing,
                           ref WebWordAutomissing, ref WebWordAutomissing);
                        if (Save)
                        {
                            WebWordAutodoc.Save();
                        }
                        result = true;
                    }

                }
                catch (Exception ex)
                {
                    var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                    sw.Write("FindAndReplace1:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                    sw.Close();
                    sw.Dispose();
                    sw = null;
                }

            }

            return result;
        }

        /// <summary>
        /// Reports whether the text occurs in any story of the given document and stops at the
        /// first story with a match. It works on any document passed in, whatever the status field
        /// says.
        /// </summary>
        public bool Find(string WebWordAutoFind, Word.Document WebWordAutodoc)
        {
            bool result = false;
            try
            {
                foreach (Word.Range range in WebWordAutodoc.StoryRanges)
                {
                    range.Find.Text = WebWordAutoFind;
                    range.Find.Wrap = Word.WdFindWrap.wdFindContinue;

                    if (range.Find.Execute(ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref WebWordAutomissing))
                    {
                        result = true;
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                sw.Write("Find:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                sw.Close();
                sw.Dispose();
                sw = null;
            }

            // The parameter has the same name as the field, so this clears only the local
            // reference. The instance's current document is left unchanged.
            WebWordAutodoc = null;
            return result;
        }


        /// <summary>
        /// Same replacement as the status-guarded overload, but for a document passed in, with no
        /// save. Here the result is true only if at least one story actually contained a match.
        /// </summary>
        public bool FindAndReplace(string WebWordAutoFind, string WebWordAutoReplace, bool WebIsReplaceAll, Word.Document doc)
        {
            bool result = false;
            try
            {
                foreach (Word.Range range in doc.StoryRanges)
                {
                    range.Find.Text = WebWordAutoFind;
                    range.Find.Replacement.Text = WebWordAutoReplace;
                    range.Find.Wrap = Word.WdFindWrap.wdFindContinue;
                    object replace = WebIsReplaceAll ? Word.WdReplace.wdReplaceAll : Word.WdReplace.wdReplaceOne;
                    if (range.Find.Execute(ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                      ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                       ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref replace, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref WebWordAutomissing))
                    {
                        result = true;
                    }

                }
            }
            catch (Exception ex)
            {
                var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                sw.Write("FindAndReplace2:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                sw.Close();
                sw.Dispose();
                sw = null;
            }
            // Only the local parameter is cleared. The caller's reference and the COM object are
            // left unchanged.
            doc = null;
            return result;
        }

        /// <summary>
        /// Does the same clipboard paste and removal of matches as the other overload, but for a
        /// document passed in, with no save. The result comes only from the second, replacing
        /// search. The log tag is the same as the one used by the FindAndReplace overload that
        /// takes a document.
        /// </summary>
        public bool FindAndReplace_ClipBoard(string WebWordAutoFind, bool WebIsReplaceAll, Word.Document doc)
        {
            bool result = false;


            try
            {
                foreach (Word.Range range in doc.StoryRanges)
                {
                    range.Find.Text = WebWordAutoFind;
                    range.Find.Replacement.Text = "";
                    if (range.Find.Execute(ref WebWordAutomissing,
                        ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref WebWordAutomissing, ref WebWordAutomissing))
                    {
                        range.Select();
                        range.Paste();
                        Clipboard.Clear();
                    }
                    range.Find.Wrap = Word.WdFindWrap.wdFindContinue;
                    object replace = WebIsReplaceAll ? Word.WdReplace.wdReplaceAll : Word.WdReplace.wdReplaceOne;
                    // After the paste, the range covers the pasted content, so this search
                    // continues from there. With replace-one, only the next match is removed.
                    if (range.Find.Execute(ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                      ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                       ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                       ref replace, ref WebWordAutomissing, ref WebWordAutomissing, ref WebWordAutomissing,
                        ref WebWordAutomissing))
                    {
                        result = true;
                    }

                }
            }
            catch (Exception ex)
            {
                var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                sw.Write("FindAndReplace2:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                sw.Close();
                sw.Dispose();
                sw = null;
            }
            doc = null;
            return result;
        }


        /// <summary>
        /// Exposes the current document so that callers can pass it to the overloads that take a
        /// document, or to SaveDocument.
        /// </summary>
        public Word.Document Document
        {
            get { return WebWordAutodoc; }
        }

        /// <summary>
        /// Makes the Word window visible only while a document is loaded.
        /// </summary>
        public void ShowDocument()
        {
            try
            {
                if (WebWordAutol_Status == DocumentStatus.Loaded)
                {
                    WebWordAutoword.Visible = true;
                    // Processes pending window messages so that the UI can redraw as Word's window
                    // appears.
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                sw.Write("ShowDocument:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                sw.Close();
                sw.Dispose();
                sw = null;
            }
        }


        /// <summary>
        /// Saves the given document under a new path and format, then sets the file's attributes to
        /// Normal. If the file exists and WebOverwrite is false, or the document is null, nothing
        /// is written and the result is false. It returns true only after both steps succeed.
        /// </summary>
        public bool SaveDocument(Word.Document document, string filepath, bool WebOverwrite, Word.WdSaveFormat Webformat)
       {
            bool test = false;
            object filePath = filepath;
            object format = Webformat;
            object missing = Missing.Value;

           if (System.IO.File.Exists(filepath))
           {
               if (WebOverwrite)
               {
                   try
                   {
                       if (document != null)
                       {
                           document.SaveAs(ref filePath, ref format, ref missing,
                             ref missing, ref missing, ref missing, ref missing,
                             ref missing, ref missing, ref missing, ref missing);
                           // Setting the attributes to Normal removes any read-only or other
                           // attribute flags from the saved file.
                           System.IO.File.SetAttributes(filepath, System.IO.FileAttributes.Normal);
                           document = null;
                           test = true;
                       }
                   }
                   catch (Exception ex)
                   {
                       var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                       sw.Write("SaveDocument1:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                       sw.Close();
                       sw.Dispose();
                       sw = null;
                       document = null;
                       test = false;
                   }
               }
           }
           else
           {
               try
               {
                   if (document != null)
                   {
                       document.SaveAs(ref filePath, ref format, ref missing,
                         ref missing, ref missing, ref missing, ref missing,
                         ref missing, ref missing, ref missing, ref missing);
                       System.IO.File.SetAttributes(filepath, System.IO.FileAttributes.Normal);
                       document = null;
                       test = true;
                   }
               }
               catch (Exception ex)
               {
                   var sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "\\HRReportLog.txt", true);
                   sw.Write("SaveDocument2:- " + ex.Message.ToString() + ":" + DateTime.Now.ToShortDateString());
                   sw.Close();
                   sw.Dispose();
                   sw = null;
                   test = false;
                   document = null;
               }
           }
           // This and the earlier null assignments clear only the local parameter and do not close
           // or release the document.
           document = null;
           return test;
        }

        #endregion
          //  End of public Members

        }//class ends here
}//name space ends here
