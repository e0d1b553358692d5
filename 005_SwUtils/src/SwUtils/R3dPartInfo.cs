/*
 * Collects a part's formed size in inches, its volume and a list of validation errors, and logs
 * them. When a component is given, the constructor activates the component's document for the
 * work. In its finally block it closes that document if it was hidden before and activates the
 * returned document again. Size and body checks run in ValidatePartInfo, which adds errors to
 * mValidationErrors and merges them into ParseErrors; a failure outside it adds a
 * CANT_GET_PART_INFO error instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RayTracingUtils;
using System.Windows.Media.Media3D;
using Interop;
using Interop.DocumentValidation;
using Utils;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using Interop.Interfaces;

namespace SwUtils
{
    public class R3dPartInfo : swDocInfo, IR3dPartInfo
    {
        /// <summary>
        /// Holds failure texts for the size check; only the too-small case adds to it here.
        /// </summary>
        private List<string> mNoQuoteMsg = new List<string>();
        /// <summary>
        /// Formats the size for error messages, rounding each side to three places: 1.23456 by 2 by
        /// 0.5 gives "x 1.235 y 2 z 0.5". Any side of zero or less gives "Not Set yet".
        /// </summary>
        private string mPartSizeAsString
        {
            get
            {
                var result = "";

                if (mFormedSizeInInches != null)
                    if (mFormedSizeInInches.X > 0 && mFormedSizeInInches.Y > 0 && mFormedSizeInInches.Z > 0)
                        result = String.Format("x {0} y {1} z {2}", Math.Round(mFormedSizeInInches.X, 3), Math.Round(mFormedSizeInInches.Y, 3), Math.Round(mFormedSizeInInches.Z, 3));
                    else
                        result = "Not Set yet";

                return result;
            }
        }

        private double mPartVolume;
        public double PartVolume { get { return mPartVolume; } }
        public string PartName { get { return Name; } }

        private Size3D mFormedSizeInInches;
        /// <summary>
        /// Converted on every read from the stored inches with MathUtils.InchToMeters; SizeX, SizeY
        /// and SizeZ each go through it.
        /// </summary>
        public Size3D PartSize { get { return MathUtils.ConvertSize3DUnits(mFormedSizeInInches, MathUtils.InchToMeters); } }
        public Size3D PartSizeInInches { get { return mFormedSizeInInches; } }

        public Dictionary<Vector3D, ParallelRayTriIntersector> RayTraceCache = new Dictionary<Vector3D, ParallelRayTriIntersector>();

        public double SizeX
        {
            get
            {
                return PartSize.X;
            }
        }
        public double SizeY
        {
            get
            {
                return PartSize.Y;
            }
        }
        public double SizeZ
        {
            get
            {
                return PartSize.Z;
            }
        }

        List<ValidationError> mValidationErrors = new List<ValidationError>();

        public override DocumentType DocumentType
        {
            get
            {
                return DocumentType.PART;
            }
        }

        public R3dPartInfo(IModelDoc2 doc, SldWorks swApp, MaterialWCF selectedMaterial, IComponent2 comp) : base(swApp, doc, comp)
        {
            IModelDoc2 activeDoc = null;
            bool wasVisible = false;
            if(comp != null)
            {
                wasVisible = (comp.GetModelDoc2() as IModelDoc2).Visible;
                activeDoc = Utils.ActivateDoc(swApp, comp.IGetModelDoc(), true);
            }

            mFormedSizeInInches = Utils.GetPartSize(doc);

            // Converted with MetersToInch so the stored field is in inches, the unit the limits in
            // ValidatePartInfo use.
            mFormedSizeInInches = MathUtils.ConvertSize3DUnits(mFormedSizeInInches, MathUtils.MetersToInch);

            //Get singal body
            var body = Utils.GetSingleSolidBody(swApp.IActiveDoc2 as IPartDoc);

            // Volume stays 0 when no single solid body is returned.
            if (body != null)
                mPartVolume = Utils.GetVolume(body);

            try
            {
                ValidatePartInfo(swApp, selectedMaterial);
            }
            catch (Exception ex)
            {
                Log.Trace(ex);
                mValidationErrors.Add(new ValidationError(ValidationErrorType.CANT_GET_PART_INFO, false, field: null));
                // Here ParseErrors is set to this object's list alone, replacing whatever it held
                // before.
                ParseErrors = mValidationErrors.AsEnumerable();
            }
            finally
            {
                if(activeDoc != null)
                {
                    // A document that was hidden before activation is closed by the path of the
                    // active document. Then the document returned by the first ActivateDoc call is
                    // activated again.
                    if(!wasVisible)
                        swApp.CloseDoc((swApp.IActiveDoc2).GetPathName());
                    Utils.ActivateDoc(swApp, activeDoc, true);
                }
            }


            PrintInfo();
        }

        private void ValidatePartInfo(ISldWorks swApp, MaterialWCF selectedMaterial)
        {
            try
            {
                // Graphics updates are off during the checks and turned back on in finally, even
                // after an exception.
                if (SwModelDoc.IActiveView != null)
                    SwModelDoc.IActiveView.EnableGraphicsUpdate = false;

                if (!Utils.checkOnSingelBody(SwModelDoc as IPartDoc))
                {
                    //Has not single boday - error
                    mValidationErrors.Add(new ValidationError(ValidationErrorType.NON_SINGLE_SOLID_BODIES, false, field: null));
                }

                // Limits apply only when every side is positive. 17 by 10 by 10 inches fails on X,
                // and 5 by 0.05 by 3 gives TOO_SMALL. TOO_BIG is tested first, so 20 by 0.05 by 5
                // reports TOO_BIG alone.
                if (mFormedSizeInInches.X > 0 & mFormedSizeInInches.Y > 0 & mFormedSizeInInches.Z > 0)
                {
                    if (mFormedSizeInInches.X > 16 || mFormedSizeInInches.Y > 14 || mFormedSizeInInches.Z > 16)
                    {
                        mValidationErrors.Add(new ValidationError(ValidationErrorType.TOO_BIG, mPartSizeAsString, false, field: null));
                    }
                    else if (mFormedSizeInInches.X < 0.1 || mFormedSizeInInches.Y < 0.1 || mFormedSizeInInches.Z < 0.1)
                    {
                        mNoQuoteMsg.Add(@"FAIL: Part size check; found side less than .5in");
                        mValidationErrors.Add(new ValidationError(ValidationErrorType.TOO_SMALL, mPartSizeAsString, false, field: null));
                    }
                }
                else
                {
                    // A side of zero or less adds no error; it is only logged.
                    Log.Trace("Function GetPartSize failed");
                }

            }
            catch (Exception ex)
            {
                Log.Trace(ex);
                mValidationErrors.Add(new ValidationError(ValidationErrorType.CANT_GET_PART_INFO, false, field: null));
            }
            finally
            {
                if (SwModelDoc != null && SwModelDoc.IActiveView != null)
                    SwModelDoc.IActiveView.EnableGraphicsUpdate = true;
                // A null list counts as empty so Concat can run; errors from this pass come first,
                // then those already present.
                if (ParseErrors == null)
                    ParseErrors = new ValidationError[0];
                ParseErrors = mValidationErrors.Concat(ParseErrors);
            }
        }

        private void PrintInfo()
        {
            Log.Trace("RMSwPartInfo : Start ");
            Log.Trace("PartName               : " + Name);
            Log.Trace("mPartVolume              : " + mPartVolume);
        }

        public override void ValidateMaterial(MaterialWCF selectedMaterial)
        {
        }

        public override IEnumerable<ValidationError> ParseErrors { get; set; }
    }
}
