/*
 * Byte positions and sizes of the fixed front of an EPM entry, each position derived from the
 * previous field so the fields stay contiguous.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public static class EpmEntryFields
    {
        public static readonly int ObjectPostion = 0;
        public static readonly int ObjectLength = 16;
        /// <summary>
        /// Positions resolve to 0, 16, 20 and 24 for the object UUID, tower referent id, annotation
        /// offset and annotation length.
        /// </summary>
        public static readonly int ReferentIdTowerPointerPosition = EpmEntryFields.ObjectPostion + EpmEntryFields.ObjectLength;
        public static readonly int ReferentIdTowerPointerLength = 4;
        public static readonly int AnnotationOffsetPosition = EpmEntryFields.ReferentIdTowerPointerPosition + EpmEntryFields.ReferentIdTowerPointerLength;
        public static readonly int AnnotationOffsetLength = 4;
        public static readonly int AnnotationLengthPosition = EpmEntryFields.AnnotationOffsetPosition + EpmEntryFields.AnnotationOffsetLength;
        /// <summary>
        /// With these sizes HeaderLength is 16 + 4 + 4 + 4 = 28, the point where EpmEntry begins
        /// reading the annotation.
        /// </summary>
        public static readonly int AnnotationLengthLength = 4;
        /// <summary>
        /// Taking the length here from the very start of Identifier and avoiding padding of Annotation which doesn't exist with NorneDex'
        /// </summary>
        public static readonly int HeaderLength = EpmEntryFields.ObjectLength +
                                                  EpmEntryFields.ReferentIdTowerPointerLength +
                                                  EpmEntryFields.AnnotationOffsetLength +
                                                  EpmEntryFields.AnnotationLengthLength;
    }
}
