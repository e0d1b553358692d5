using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Interop.Interfaces;
using Shared.WcfTypes.Materials;
using Utils;

namespace Interop.DocumentValidation
{
    public enum ValidationErrorType
    {
        Unknown,
        PartTooComplex,
        OneStepToolingFileImport,
        Rebuild,
        NumberOfSheetMetalFeatures,
        LoftedBend,
        FormToolFound,
        SweptFlange,
        OpenHems,
        ModNotOnCut,
        ThicknessNotUniform,
        CrossBreak,
        HolesNearBends,
        MultiBodyPart,
        CircularBends,
        CANT_GET_PART_INFO,
        NON_SINGLE_SOLID_BODIES,
        TOO_BIG,
        TOO_SMALL
    }

    /// <summary>
    /// A design issue found in a model. A warning is priced with the issue; an error stops the automatic quote.
    /// <see cref="Value"/> is the measured value shown with it (a size, an offset), <see cref="Field"/> the feature or
    /// field it concerns, and <see cref="CanShowGeometry"/> whether the issue has geometry that can be shown in the model.
    /// </summary>
    public class ValidationError
    {
        public ValidationError(ValidationErrorType errorType, bool isWarning = false, string field = null, bool canShowGeometry = false)
            : this(errorType, null, isWarning, field, canShowGeometry)
        {
        }

        public ValidationError(ValidationErrorType errorType, string value, bool isWarning, string field = null, bool canShowGeometry = false)
        {
            ErrorType = errorType;
            Value = value;
            IsWarning = isWarning;
            Field = field;
            CanShowGeometry = canShowGeometry;
        }

        public ValidationErrorType ErrorType { get; }
        public string Value { get; }
        public bool IsWarning { get; }
        public string Field { get; }
        public bool CanShowGeometry { get; }

        public override string ToString()
        {
            return ErrorType + (Value != null ? " " + Value : "") + (Field != null ? " (" + Field + ")" : "");
        }
    }

    public static class ValidationErrorExtension
    {
        public static bool Contains(this IEnumerable<ValidationError> errors, ValidationErrorType type)
        {
            return errors != null && errors.Any(error => error != null && error.ErrorType == type);
        }

        // The machining envelope of a machined part, inches, longest side first.
        private static readonly double[] MaxMachinedSizeInches = { 38, 24, 20 };

        private const string MaterialField = "Material";

        /// <summary>
        /// The checks every quoted part goes through with the selected material: a material must be selected, the part
        /// must have a size, and a machined part must fit the machining envelope.
        /// </summary>
        public static IEnumerable<ValidationError> ValidatePartInfo(this IPartInfo part, MaterialWCF material)
        {
            var errors = new List<ValidationError>();
            if (material == null)
            {
                errors.Add(new ValidationError(ValidationErrorType.Unknown, false, MaterialField));
            }
            var size = part.FormedSize;
            if (!(size.X > 0 && size.Y > 0 && size.Z > 0))
            {
                errors.Add(new ValidationError(ValidationErrorType.CANT_GET_PART_INFO, false, field: part.Name));
                return errors;
            }
            if (part.DocumentType == DocumentType.RapidMachining)
            {
                var inches = new[] { size.X, size.Y, size.Z }.Select(d => d * MathUtils.MetersToInch).OrderByDescending(d => d).ToArray();
                if (inches.Where((d, i) => d > MaxMachinedSizeInches[i]).Any())
                {
                    var text = string.Format("x {0}\" y {1}\" z {2}\"", Math.Round(inches[0], 3), Math.Round(inches[1], 3), Math.Round(inches[2], 3));
                    errors.Add(new ValidationError(ValidationErrorType.TOO_BIG, text, false, part.Name));
                }
            }
            return errors;
        }

        /// <summary>Checks the part again for a newly selected material: replaces the errors of those checks in its ParseErrors.</summary>
        public static void ValidateIPartInfoMaterial(this IPartInfo part, MaterialWCF material)
        {
            Func<ValidationError, bool> isPartCheck = error => error.ErrorType == ValidationErrorType.CANT_GET_PART_INFO
                || error.ErrorType == ValidationErrorType.TOO_BIG
                || (error.ErrorType == ValidationErrorType.Unknown && error.Field == MaterialField);
            var kept = (part.ParseErrors ?? Enumerable.Empty<ValidationError>()).Where(error => !isPartCheck(error)).ToList();
            part.ParseErrors = kept.Concat(part.ValidatePartInfo(material)).ToList();
        }
    }
}
