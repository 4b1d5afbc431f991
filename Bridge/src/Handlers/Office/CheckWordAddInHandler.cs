/*
 * Opens Word, looks up an add-in by name and then decides whether to leave Word running. It
 * returns the add-in's index, or -1 when no name is given or Word cannot be opened.
 */
using System.Threading;
using System.Threading.Tasks;
using Bridge.Office;

namespace Bridge.Handlers.Office {
    /// <summary>
    /// Response is the index of the add-in, if &lt; 0 the add-in was not found
    /// </summary>
    internal sealed class CheckWordAddInHandler : MediatR.IRequestHandler<CheckWordAddIn, int> {
        public async Task<int> Handle(CheckWordAddIn request, CancellationToken cancellationToken) {
            var addInIndex = -1;
            if (request.Name == null) {
                return addInIndex;
            }
            if (!Word.Open()) {
                return addInIndex;
            }

            // Waits one second before querying add-ins; a cancelled token throws here, after Word
            // has already been opened.
            await Task.Delay(1000, cancellationToken);

            addInIndex = Word.CheckAddIn(request.Name);
            
            if (request.KeepWordOpenIfFound) {
                // In this mode only index 0 keeps Word open; any other value, including -1, falls
                // through to quitting and releasing.
                if (addInIndex == 0) {
                    return addInIndex;
                }
                
                if (Word.Document.Count == 0) {
                    Word.Quit();
                }

                Word.Release();
            } else if (!request.KeepWordOpen) {
                if (Word.Document.Count == 0) {
                    Word.Quit();
                }
                
                Word.Release();
            }

            return addInIndex;
        }
    }
}
