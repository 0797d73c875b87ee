/*
 * Writes the common fields of an annotation record in three ways that follow one order of steps.
 * WriteFieldsDirect uses BinaryWriter.tzv, WriteFieldsLogged uses FieldWriter with a looked-up
 * label for each field, and WriteFieldsAlt uses ControlObjectWriter. ModuleFeatureFlags and
 * version checks on source gate each step, and the annotation's flag fields decide which values
 * are written. The methods also change the annotation as they go, so a second call on it may write
 * a different set. They return 0, or 64 on an early stop.
 */
using devDept.Eyeshot;

using devDept;


using devDept.Eyeshot.Entities;



using System.Drawing.Design;


using devDept.Geometry;


sealed class RecordWriter
{
    public RecordWriter()
    {

    }
   /// <summary>
   /// The field order depends on EnableCore. With it, ubj and ubk are written first and the owner
   /// value follows. Without it, the isz 0 write comes first and ubj and ubk come after the ita
   /// guard.
   /// </summary>
   public static int WriteFieldsDirect(StreamCursor source,StreamCursor target,Annotation annotation,ParsedRecord2 record,DecodeState state)
   {
      int result = 0;

      if (ModuleFeatureFlags.EnableCore)
      {
         BinaryWriter.ubj(annotation, 4, target, record, state);
         BinaryWriter.ubk(annotation, 3, target, record, state);
      }

      // With isz 0, iub is written with argument 4 in either flag mode; other isz values produce
      // an owner write only under EnableCore below.
      if (annotation.isz == 0)
      {
         BinaryWriter.tzv(target, 4, state, record, ref annotation.iub, 0);
      }

      if (ModuleFeatureFlags.EnableCore)
      {
         if (annotation.isz != 0)
         {
            // For a non-zero isz, this writes iub when it is set or when isz is 3, otherwise
            // state.yyj.nvk for isz 1 and state.yyj.nvl for any other value; for example, isz 2
            // with a null iub writes nvl. Each value is passed by ref, so tzv can replace the
            // field it is given.
            if (annotation.iub != null || annotation.isz == 3)
            {
               BinaryWriter.tzv(target, 5, state, record, ref annotation.iub, 0);
            }
            else if (annotation.isz == 1)
            {
               BinaryWriter.tzv(target, 5, state, record, ref state.yyj.nvk, 0);
            }
            else
            {
               BinaryWriter.tzv(target, 5, state, record, ref state.yyj.nvl, 0);
            }
         }
      }
      else
      {

         // Guard on ita: above 100000 it is reset to 0 and the method returns 64 at once, which
         // skips every later field; a value of exactly 100000 passes.
         if (ModuleFeatureFlags.EnableRendering && annotation.ita > 100000)
         {
            annotation.ita = 0;
            return 64;
         }

         BinaryWriter.ubj(annotation, 4, target, record, state);
         BinaryWriter.ubk(annotation, 3, target, record, state);
      }

      if (ModuleFeatureFlags.EnableCore)
      {
         // Runs after the owner write, so a new isz from Signer.ziq(source) affects only later
         // calls. isz 0 qualifies only when iub is the same object as record.Layer.yyj.nvk, not
         // merely an equal one.
         if (annotation.isz == 1 || (annotation.isz == 0 && ReferenceEquals(annotation.iub, record.Layer.yyj.nvk)))
         {
            annotation.isz = Signer.ziq(source);
         }
      }

      // Within the tyv(R_13, R_14) check, iuh depends on itc. With EnableRendering and a source
      // whose RightNode is R_2000, itc is first recomputed from ith: ith 2 gives itc 1 and skips
      // iuh, while ith 3 gives 0 and writes it.
      if (BinaryWriter.tyv(DwgVersion.R_13, DwgVersion.R_14, source))
      {
         BinaryWriter.tzv(target, 5, state, record, ref annotation.iug, 0);
         if (ModuleFeatureFlags.EnableRendering && source.RightNode == DwgVersion.R_2000)
         {
            annotation.itc = (char)(annotation.ith < 3 ? 1 : 0);
         }

         if (annotation.itc == 0)
         {
            BinaryWriter.tzv(target, 5, state, record, ref annotation.iuh, 0);
         }
      }

      // iue and iuf are written as a pair, and only when itd is 0.
      if (BinaryWriter.tyv(DwgVersion.R_13, DwgVersion.R_2000, source) && annotation.itd == 0)
      {
         BinaryWriter.tzv(target, 5, state, record, ref annotation.iue, 0);
         BinaryWriter.tzv(target, 5, state, record, ref annotation.iuf, 0);
      }

      // Under the tyx(R_2000) check, iug is always written and iuh is written only when ith is
      // exactly 3; the line weight code is computed for any itp other than 29.
      if (BinaryWriter.tyx(DwgVersion.R_2000, source))
      {
         BinaryWriter.tzv(target, 5, state, record, ref annotation.iug, 0);

         if (annotation.ith == 3)
         {
            BinaryWriter.tzv(target, 5, state, record, ref annotation.iuh, 0);
         }

         if (ModuleFeatureFlags.EnableCore && annotation.itp != 29)
         {
            Converter2.LineWeightGroupCode(annotation.itp);
         }
      }

      // Each remaining block writes one field per flag: itj, itk and iti must equal 3, while itl,
      // itm and itn need only be non-zero.
      if (BinaryWriter.tyx(DwgVersion.R_2007, source))
      {
         if (annotation.itj == 3)
         {
            BinaryWriter.tzv(target, 5, state, record, ref annotation.iui, 0);
         }

         if (annotation.itk == 3)
         {
            BinaryWriter.tzv(target, 5, state, record, ref annotation.iuj, 0);
         }
      }

      if (BinaryWriter.tyx(DwgVersion.R_2000, source) && annotation.iti == 3)
      {
         BinaryWriter.tzv(target, 5, state, record, ref annotation.iuk, 0);
      }

      if (BinaryWriter.tyx(DwgVersion.R_2010, source))
      {
         if (annotation.itl != 0)
         {
            BinaryWriter.tzv(target, 5, state, record, ref annotation.iul, 0);
         }


         if (annotation.itm != 0)
         {
            BinaryWriter.tzv(target, 5, state, record, ref annotation.ium, 0);
         }


         if (annotation.itn != 0)
         {
            BinaryWriter.tzv(target, 5, state, record, ref annotation.iun, 0);
         }
      }

      // result is never changed, so every path that reaches this line returns 0.
      return result;

   }

   /// <summary>
   /// Same steps and conditions as WriteFieldsDirect, with each field written through
   /// FieldWriter.qiu under a looked-up label; without EnableCore, qkl and qkm take the place of
   /// ubj and ubk.
   /// </summary>
   public static int WriteFieldsLogged(StreamCursor source,StreamCursor target,Annotation annotation,ParsedRecord2 record,DecodeState state)
   {
      int result = 0;

      if (ModuleFeatureFlags.EnableCore)
      {
         BinaryWriter.ubj(annotation, 4, target, record, state);
         BinaryWriter.ubk(annotation, 3, target, record, state);
      }

      if (annotation.isz == 0)
      {
         FieldWriter.qiu(target, annotation.iub, StringLookup.GetString(1159858500), 4, 330);
      }

      if (ModuleFeatureFlags.EnableCore)
      {
         if (annotation.isz != 0)
         {
            if (annotation.iub != null || annotation.isz == 3)
            {
               BinaryWriter.tzv(target, 5, state, record, ref annotation.iub, 0);
            }
            else if (annotation.isz == 1)
            {
               BinaryWriter.tzv(target, 5, state, record, ref state.yyj.nvk, 0);
            }
            else
            {
               BinaryWriter.tzv(target, 5, state, record, ref state.yyj.nvl, 0);
            }
         }
      }
      else
      {

         if (ModuleFeatureFlags.EnableRendering && annotation.ita > 100000)
         {
            annotation.ita = 0;
            return 64;
         }

         FieldWriter.qkl(target, annotation, 4);
         FieldWriter.qkm(target, annotation, 3);
      }

      // This label call takes source rather than target and runs under every flag setting.
      FieldWriter.qhy(StringLookup.GetString(1159858518), source);

      if (ModuleFeatureFlags.EnableCore)
      {
         if (annotation.isz == 1 || (annotation.isz == 0 && ReferenceEquals(annotation.iub, record.Layer.yyj.nvk)))
         {
            annotation.isz = Signer.ziq(source);
         }
      }

      if (BinaryWriter.tyv(DwgVersion.R_13, DwgVersion.R_14, source))
      {
         FieldWriter.qiu(target, annotation.iug, StringLookup.GetString(1159858535), 5, 0);
         if (ModuleFeatureFlags.EnableRendering && source.RightNode == DwgVersion.R_2000)
         {
            annotation.itc = (char)(annotation.ith < 3 ? 1 : 0);
         }

         if (annotation.itc == 0)
         {
            FieldWriter.qiu(target, annotation.iuh, StringLookup.GetString(1159858555), 5, 0);
         }
      }

      if (BinaryWriter.tyv(DwgVersion.R_13, DwgVersion.R_2000, source) && annotation.itd == 0)
      {
         FieldWriter.qiu(target, annotation.iue, StringLookup.GetString(1159858575), 5, 0);
         FieldWriter.qiu(target, annotation.iuf, StringLookup.GetString(1159858585), 5, 0);
      }

      if (BinaryWriter.tyx(DwgVersion.R_2000, source))
      {
         FieldWriter.qiu(target, annotation.iug, StringLookup.GetString(1159858535), 5, 0);

         if (annotation.ith == 3)
         {
            FieldWriter.qiu(target, annotation.iuh, StringLookup.GetString(1159858555), 5, 0);
         }

         if (ModuleFeatureFlags.EnableCore && annotation.itp != 29)
         {
            // Unlike the direct variant, this one writes the computed code: first a label, then
            // the code as a char with 370, both on source.
            int code = Converter2.LineWeightGroupCode(annotation.itp);
            FieldWriter.qik(source, StringLookup.GetString(1159858451));
            FieldWriter.qia((char)code, source, 370);
         }
      }

      if (BinaryWriter.tyx(DwgVersion.R_2007, source))
      {
         if (annotation.itj == 3)
         {
            FieldWriter.qiu(target, annotation.iui, StringLookup.GetString(1159894816), 5, 0);
         }

         if (annotation.itk == 3)
         {
            FieldWriter.qiu(target, annotation.iuj, StringLookup.GetString(1159858603), 5, 0);
         }
      }

      if (BinaryWriter.tyx(DwgVersion.R_2000, source) && annotation.iti == 3)
      {
         FieldWriter.qiu(target, annotation.iuk, StringLookup.GetString(1159858616), 5, 0);
      }

      if (BinaryWriter.tyx(DwgVersion.R_2010, source))
      {
         if (annotation.itl != 0)
         {
            FieldWriter.qiu(target, annotation.iul, StringLookup.GetString(1159858632), 5, 0);
         }


         if (annotation.itm != 0)
         {
            FieldWriter.qiu(target, annotation.ium, StringLookup.GetString(1159858647), 5, 0);
         }


         if (annotation.itn != 0)
         {
            FieldWriter.qiu(target, annotation.iun, StringLookup.GetString(1159858686), 5, 0);
         }
      }

      return result;

   }

   /// <summary>
   /// Same order and guards again, written through ControlObjectWriter. Here the owner writes carry
   /// a label and 330, and the first two version tests use VersionCheck.tjm and tjh instead of
   /// BinaryWriter.
   /// </summary>
   public static int WriteFieldsAlt(StreamCursor source,StreamCursor target,Annotation annotation,ParsedRecord2 record,DecodeState state)
   {
      int result = 0;

      if (ModuleFeatureFlags.EnableCore)
      {
         ControlObjectWriter.omz(source, annotation, 4, target, record, state);
         ControlObjectWriter.ona(source, annotation, 3, target, record, state);
      }

      if (annotation.isz == 0)
      {
         ControlObjectWriter.okk(target, annotation.iub, StringLookup.GetString(1159858500), 4, 330);
      }

      if (ModuleFeatureFlags.EnableCore)
      {
         if (annotation.isz != 0)
         {
            if (annotation.iub != null || annotation.isz == 3)
            {
               ControlObjectWriter.okl(target, annotation.iub, StringLookup.GetString(1159858500), 5, 330);
            }
            else if (annotation.isz == 1)
            {
               ControlObjectWriter.okl(target, state.yyj.nvk, StringLookup.GetString(1159858181), 5, 330);
            }
            else
            {
               ControlObjectWriter.okl(target, state.yyj.nvl, StringLookup.GetString(1159858223), 5, 330);
            }
         }
      }
      else
      {

         if (ModuleFeatureFlags.EnableRendering && annotation.ita > 100000)
         {
            annotation.ita = 0;
            return 64;
         }

         ControlObjectWriter.omz(source, annotation, 4, target, record, state);
         ControlObjectWriter.ona(source, annotation, 3, target, record, state);
      }

      if (ModuleFeatureFlags.EnableCore)
      {
         // In this variant isz is written through omp with 67 instead of being replaced from
         // Signer.ziq, so isz keeps its value.
         if (annotation.isz == 1 || (annotation.isz == 0 && ReferenceEquals(annotation.iub, record.Layer.yyj.nvk)))
         {
            ControlObjectWriter.omp(source, annotation.isz, StringLookup.GetString(1159858490), 67);
         }
      }

      if (VersionCheck.tjm(DwgVersion.R_13, DwgVersion.R_14, source))
      {
         ControlObjectWriter.okk(target, annotation.iug, StringLookup.GetString(1159858535), 5, 0);
         if (ModuleFeatureFlags.EnableRendering && source.RightNode == DwgVersion.R_2000)
         {
            annotation.itc = (char)(annotation.ith < 3 ? 1 : 0);
         }

         if (annotation.itc == 0)
         {
            ControlObjectWriter.okk(target, annotation.iuh, StringLookup.GetString(1159858555), 5, 0);
         }
      }

      if (VersionCheck.tjm(DwgVersion.R_13, DwgVersion.R_2000, source) && annotation.itd == 0)
      {
         ControlObjectWriter.okk(target, annotation.iue, StringLookup.GetString(1159858575), 5, 0);
         ControlObjectWriter.okk(target, annotation.iuf, StringLookup.GetString(1159858585), 5, 0);
      }

      if (VersionCheck.tjh(DwgVersion.R_2000, source))
      {
         ControlObjectWriter.okk(target, annotation.iug, StringLookup.GetString(1159858535), 5, 0);

         if (annotation.ith == 3)
         {
            ControlObjectWriter.okk(target, annotation.iuh, StringLookup.GetString(1159858555), 5, 0);
         }

         if (ModuleFeatureFlags.EnableCore && annotation.itp != 29)
         {
            int code = Converter2.LineWeightGroupCode(annotation.itp);
            FieldWriter.qik(source, StringLookup.GetString(1159858451));
            ControlObjectWriter.onc(source, (char)code, StringLookup.GetString(1159869772), 370);
         }
      }

      if (BinaryWriter.tyx(DwgVersion.R_2007, source))
      {
         if (annotation.itj == 3)
         {
            ControlObjectWriter.okk(target, annotation.iui, StringLookup.GetString(1159894816), 5, 0);
         }

         if (annotation.itk == 3)
         {
            ControlObjectWriter.okk(target, annotation.iuj, StringLookup.GetString(1159858603), 5, 0);
         }
      }

      if (BinaryWriter.tyx(DwgVersion.R_2000, source) && annotation.iti == 3)
      {
         ControlObjectWriter.okk(target, annotation.iuk, StringLookup.GetString(1159858616), 5, 0);
      }

      if (BinaryWriter.tyx(DwgVersion.R_2010, source))
      {
         if (annotation.itl != 0)
         {
            ControlObjectWriter.okk(target, annotation.iul, StringLookup.GetString(1159858632), 5, 0);
         }


         if (annotation.itm != 0)
         {
            ControlObjectWriter.okk(target, annotation.ium, StringLookup.GetString(1159858647), 5, 0);
         }


         if (annotation.itn != 0)
         {
            ControlObjectWriter.okk(target, annotation.iun, StringLookup.GetString(1159858686), 5, 0);
         }
      }

      return result;

   }

}
