/*
 * Final form field kinds and submission states; reordering members changes their implicit integer
 * values.
 */
namespace BELNOVIK.Switch.Dto.Wellalia.FinalForm;

public enum FinalFormFieldTypeDto {
   String,
   Number,
   Email,
   Phone,
   Text,
   Date,
   Password,
   Address,
   Select,
   Boolean,
   Image,
   Signature,
   MapExtract,
   Document,
   Control
}

public enum FinalFormSubmissionStateDto {
   InProgress,
   Done,
   NonCompliant,
   ToDo
}
