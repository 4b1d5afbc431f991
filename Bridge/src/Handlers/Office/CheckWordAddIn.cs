/*
 * Names a Word add-in to look up; two flags decide whether Word stays open afterwards.
 */
using MediatR;

namespace Bridge.Handlers.Office {
    internal sealed class CheckWordAddIn : IRequest<int> {
        public string Name { get; set; }
        public bool KeepWordOpenIfFound { get; set; }
        public bool KeepWordOpen { get; set; }
    }
}
