/*
 * Opens a file in Word, can save it to a second path, and can switch a named add-in into
 * definition or upload mode through late-bound COM calls. The definition XML is downloaded, and
 * one node is cut out of it first. Every path after the document is opened ends in Release, which
 * brings Word to the front and frees the document reference.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Bridge.Office;
using ComObject = Bridge.Office.ComObject;

namespace Bridge.Handlers.Office {
    /// <summary>
    /// Response is true when the document was opened, or an exception when the file is missing or Word could not be opened.
    /// </summary>
    internal sealed class OpenWordHandler : MediatR.IRequestHandler<OpenWord, bool> {
        public async Task<bool> Handle(OpenWord request, CancellationToken cancellationToken) {
            if (request.File == null) {
                throw new Exception("Error: file property is not set!");
            }

            // Failures that happen before the document is opened throw instead of returning false.
            if (Word.Open() is not true) {
                throw new Exception("Could not open Microsoft Word.");
            }
            
            var oDoc = Word.Document.Open(request.File);

            // The copy under OutputFile is saved right after opening, before any add-in call.
            if (request.OutputFile != null && oDoc != null) {
                Word.Document.Save(oDoc, request.OutputFile);
            }

            string? definitionXml = null;
            if (request.DefinitionXmlUrl != null && !string.IsNullOrEmpty(request.DefinitionXmlUrl)) {
                // Download or parse errors here are outside the try below, so they propagate to
                // the caller.
                definitionXml = await DownloadDefinitionXml(request.DefinitionXmlUrl);
            }

            // When a definition XML is supplied the upload URL is used as the return url.
            // Send both of them!
            if (definitionXml != null || request.UploadUrl != null) {
                try {
                    var addIn = Word.GetAddIn("Hybrid SaaS Word Add-In");

                    if (addIn == null) {
                        Release(ref oDoc);
                        
                        return false;
                    }

                    var addInObj = ComObject.GetProperty(addIn, "Object");
                    
                    // UploadUrl is typed object, so its string form is passed on; definition XML
                    // without an upload URL also ends here with false.
                    var uploadUrl = request.UploadUrl?.ToString();
                    if (uploadUrl == null) {
                        Release(ref oDoc);
                        
                        return false;
                    }

                    if (definitionXml != null) {
                        // With definition XML, the add-in receives the variables first and then
                        // definition mode, with the upload URL as the argument.
                        ComObject.InvokeMethod(addInObj, "setVariablesXML", new object[] {definitionXml});
                        ComObject.InvokeMethod(addInObj, "setDefinitionMode", new object[] {uploadUrl});
                    } else {
                        ComObject.InvokeMethod(addInObj, "setUploadMode", new object[] {uploadUrl});
                    }
                } catch (Exception) {
                    Release(ref oDoc);
                    
                    return false;
                }
            }

            // This is reached only when no add-in work was needed or when it succeeded; a true
            // result also requires the document to have opened.
            if (oDoc == null) {
                Release(ref oDoc);
                
                return false;
            }

            Release(ref oDoc);

            return true;
        }

        /// <summary>
        /// Shows Word maximized with the selection at the start, focuses the document if there is
        /// one, frees its COM reference, and then focuses the Word window again after one second.
        /// </summary>
        private static void Release(ref object document) {
            Word.Selection.MoveToBegin();
            Word.Window.Maximize();
            Word.Window.Visible = true;

            if (document != null) {
                Word.Document.Focus(document);
            }

            ComObject.DisposeObject(ref document);

            var timer = new Timer(FocusWord);
            // A period of -1 makes the timer fire only once.
            timer.Change(1000, -1);
        }
        
        /// <summary>
        /// Returns the inner XML of /framework/interaction/xml, or null when the response is empty
        /// or the node is missing; malformed XML throws.
        /// </summary>
        private static async Task<string?> DownloadDefinitionXml(string url) {
            using var client = new WebClient();
            var xml = await client.DownloadStringTaskAsync(new Uri(url));

            if (string.IsNullOrEmpty(xml)) {
                return null;
            }
                
            var doc = new XmlDocument();
            doc.LoadXml(xml);
                
            return doc.SelectSingleNode("/framework/interaction/xml")?.InnerXml;
        }

        private static void FocusWord(object? data) {
            Word.Window.Focus();
        }
    }
}
