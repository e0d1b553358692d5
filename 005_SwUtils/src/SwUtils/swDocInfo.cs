using System;
using System.Collections.Generic;
using System.IO;
using Interop;
using Interop.DocumentValidation;
using Interop.Interfaces;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;

namespace SwUtils
{
    /// <summary>
    /// What every analysed document (part or assembly) has: the SolidWorks objects it was read from, its name, its
    /// validation errors, and the logging the host plugs in (by default the client's trace log).
    /// </summary>
    public abstract class swDocInfo
    {
        /// <summary>
        /// The three handlers are static, so replacing one changes logging for every document.
        /// LogWithInfo swallows anything a handler throws, but PrintInfo does not.
        /// </summary>
        public static Action<Exception> LogExceptionHandler { get; set; } = global::Utils.Log.Trace;
        public static Action<string> LogErrorHandler { get; set; } = global::Utils.Log.Trace;
        public static Action<string> LogInformationHandler { get; set; } = global::Utils.Log.Trace;

        /// <summary>Whether a machining assembly may price its sheet-metal parts as machined parts (otherwise they are excluded hardware).</summary>
        public static bool AllowSMInMachiningAssembly { get; set; }

        public SldWorks SwApp { get; protected set; }
        public IModelDoc2 SwModelDoc { get; protected set; }
        public IComponent2 Component { get; protected set; }
        public string Name { get; protected set; }
        public string RfqItemId { get; protected set; }

        public abstract DocumentType DocumentType { get; }
        public abstract IEnumerable<ValidationError> ParseErrors { get; set; }
        public abstract void ValidateMaterial(MaterialWCF selectedMaterial);

        protected swDocInfo() { }

        protected swDocInfo(SldWorks swApp, IModelDoc2 doc, IComponent2 comp = null)
        {
            SwApp = swApp;
            SwModelDoc = doc;
            Component = comp;
            // A null doc gives an empty Name, and the SolidWorks objects stay null too.
            Name = GetName(doc);
        }

        /// <summary>The document's file name without extension, or its title while it is not saved.</summary>
        public static string GetName(IModelDoc2 doc)
        {
            if (doc == null)
            {
                return "";
            }
            var path = doc.GetPathName();
            // An unsaved document has no path, so its title is used instead. For example, a path
            // ending in "bracket.SLDPRT" gives "bracket".
            return string.IsNullOrEmpty(path) ? doc.GetTitle() : Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>Takes the document again from the component (after the assembly was reopened) or from <paramref name="doc"/>.</summary>
        public virtual void RefreshSwReference(IModelDoc2 doc)
        {
            // If there is no component, or the component returns null, the passed doc is used, and
            // that may itself be null.
            SwModelDoc = Component?.IGetModelDoc() ?? doc;
        }

        protected virtual string BuildErrorInfo(string text)
        {
            return "Error detected while processing " + Name + ": " + text;
        }

        protected virtual Exception BuildException(string text)
        {
            return new ProcessingException(BuildErrorInfo(text));
        }

        protected virtual void LogWithInfo(Exception ex)
        {
            try
            {
                // Wraps ex so the message starts with the document name, while ex stays the
                // InnerException.
                LogExceptionHandler(new Exception(BuildErrorInfo(ex.Message ?? ""), ex));
            }
            catch
            {
                //logging must not break the analysis
            }
        }

        protected virtual void LogWithInfo(string text)
        {
            try
            {
                LogErrorHandler(BuildErrorInfo(text));
            }
            catch
            {
                //logging must not break the analysis
            }
        }

        /// <summary>
        /// Unlike LogWithInfo, an exception thrown by LogInformationHandler reaches the caller
        /// here.
        /// </summary>
        protected virtual void PrintInfo()
        {
            LogInformationHandler(GetType().Name + " : Start ");
            LogInformationHandler("Name                   : " + Name);
            LogInformationHandler("DocumentType           : " + DocumentType);
            LogInformationHandler("Path                   : " + SwModelDoc?.GetPathName());
            LogInformationHandler("Component              : " + Component?.Name2);
        }
    }
}
