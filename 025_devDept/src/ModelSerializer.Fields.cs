/*
 * Writes one EntryBlock to a StreamCursor as a fixed sequence of FieldWriter calls, each pairing a
 * label from StringLookup with a block value and a trailing integer. The order of the calls sets
 * the order of the output, so inserting or moving a call shifts everything after it. A leading
 * group is always written. Then syp picks one of two groups drawn from the nested syr record; if
 * syp is zero, syq in turn decides whether the second group is written. A closing group follows in
 * every case.
 */
using System;

internal sealed partial class ModelSerializer
{
    public static void WriteFields(StreamCursor cursor, EntryBlock block)
    {
        _ = FeatureFlags2.gtv;
        // The helpers disagree on argument order: qlj and qiz take the cursor first, while qka,
        // qkb and qkd take it third, so check each signature before copying a line.
        FieldWriter.qlj(cursor, StringLookup.GetString(1159964180), block.sye, 40);
        FieldWriter.qiz(cursor, block.syg, StringLookup.GetString(1159964195), 10);
        FieldWriter.qlj(cursor, StringLookup.GetString(1159964234), block.syh, 41);
        FieldWriter.qlj(cursor, StringLookup.GetString(1159964240), block.syi, 140);
        FieldWriter.qlj(cursor, StringLookup.GetString(1159964285), block.syj, 145);
        FieldWriter.qka(StringLookup.GetString(1159964299), block.syk, cursor, 174);
        FieldWriter.qka(StringLookup.GetString(1159964311), block.syl, cursor, 175);
        FieldWriter.qka(StringLookup.GetString(1159964348), block.sym, cursor, 176);
        FieldWriter.qka(StringLookup.GetString(1159964357), block.syn, cursor, 177);
        // syp is written before it is tested, so it appears in the output whichever branch runs.
        FieldWriter.qkd(StringLookup.GetString(1159964398), block.syp, cursor, 290);
        // A nonzero syp selects the first syr group, and syq is then neither written nor
        // consulted.
        if (block.syp != 0)
        {
            if (FeatureFlags2.gts)
            {
                // This changes the caller's block: fmm is set to 2 here and to 1 in the other
                // branch, but only while gts is set. This method never writes fmm itself.
                block.syr.fmm = '\u0002';
            }
            FieldWriter.qjl(StringLookup.GetString(1159964400), block.syr.flk, cursor, 304);
            FieldWriter.qiz(cursor, block.syr.fll, StringLookup.GetString(1159963923), 11);
            FieldWriter.qiu(cursor, block.syr.flm, StringLookup.GetString(1159963952), 5, 340);
            FieldWriter.qiz(cursor, block.syr.fln, StringLookup.GetString(1159963988), 12);
            FieldWriter.qiz(cursor, block.syr.flo, StringLookup.GetString(1159964027), 13);
            FieldWriter.qlj(cursor, StringLookup.GetString(1159964059), block.syr.flp, 42);
            FieldWriter.qlj(cursor, StringLookup.GetString(1159964090), block.syr.flq, 43);
            FieldWriter.qlj(cursor, StringLookup.GetString(1159964126), block.syr.flr, 44);
            FieldWriter.qlj(cursor, StringLookup.GetString(1159964131), block.syr.fls, 45);
            FieldWriter.qka(StringLookup.GetString(1159963669), block.syr.flt, cursor, 170);
            FieldWriter.qnc(cursor, StringLookup.GetString(1159963726), block.syr.flu, 90);
            FieldWriter.qka(StringLookup.GetString(1159963730), block.syr.flv, cursor, 171);
            FieldWriter.qka(StringLookup.GetString(1159963762), block.syr.flw, cursor, 172);
            FieldWriter.qnc(cursor, StringLookup.GetString(1159963797), block.syr.flx, 91);
            FieldWriter.qlj(cursor, StringLookup.GetString(1159963828), block.syr.fly, 141);
            FieldWriter.qkb(StringLookup.GetString(1159963867), block.syr.flz, cursor, 92);
            FieldWriter.qkd(StringLookup.GetString(1159963889), block.syr.fma, cursor, 291);
            FieldWriter.qkd(StringLookup.GetString(1159963410), block.syr.fmb, cursor, 292);
            FieldWriter.qka(StringLookup.GetString(1159963464), block.syr.fmc, cursor, 173);
            FieldWriter.qkd(StringLookup.GetString(1159963503), block.syr.fmd, cursor, 293);
            FieldWriter.qlj(cursor, StringLookup.GetString(1159963524), block.syr.fme, 142);
            FieldWriter.qlj(cursor, StringLookup.GetString(1159963556), block.syr.fmf, 143);
            FieldWriter.qkd(StringLookup.GetString(1159963589), block.syr.fmg, cursor, 294);
            // fmh is written with a trailing 0, and its value, cast to int, is passed again to qmh
            // beside fmi, so the two fields must stay consistent.
            FieldWriter.qkb(StringLookup.GetString(1159963640), block.syr.fmh, cursor, 0);
            FieldWriter.qmh(cursor, block.syr.fmi, StringLookup.GetString(1159963156), (int)block.syr.fmh, 144);
            FieldWriter.qkd(StringLookup.GetString(1159963188), block.syr.fmj, cursor, 295);
            FieldWriter.qkd(StringLookup.GetString(1159963221), block.syr.fmk, cursor, 0);
            // gtz runs only after the first group, not after the syq group or the closing fields.
            FeatureFlags2.gtz();
        }
        else
        {
            // syq is written only when syp is zero, so it never sits beside the first group's
            // fields.
            FieldWriter.qkd(StringLookup.GetString(1159963259), block.syq, cursor, 296);
            if (block.syq != 0)
            {
                if (FeatureFlags2.gts)
                {
                    block.syr.fmm = '\u0001';
                }
                // This group writes some of the same syr fields as the first group (fll, fln, flp,
                // flu) under different labels and trailing numbers.
                FieldWriter.qiu(cursor, block.syr.fml, StringLookup.GetString(1159963293), 4, 341);
                FieldWriter.qiz(cursor, block.syr.fll, StringLookup.GetString(1159963299), 14);
                FieldWriter.qiz(cursor, block.syr.fln, StringLookup.GetString(1159963332), 15);
                FieldWriter.qiz(cursor, block.syr.fmp, StringLookup.GetString(1159963375), 16);
                FieldWriter.qlj(cursor, StringLookup.GetString(1159963383), block.syr.flp, 46);
                FieldWriter.qnc(cursor, StringLookup.GetString(1159962906), block.syr.flu, 93);
                // A null fms adds nothing to the stream. Otherwise ConvertAll copies its elements
                // into a new object array, which is what qld receives.
                if (block.syr.fms != null)
                {
                    var temp = Array.ConvertAll(block.syr.fms, x => (object) x);
                    FieldWriter.qld(cursor, temp, StringLookup.GetString(1159962914), 16, 47);
                }
            }
        }
        // These closing fields are written after whichever branch ran, including the case where
        // syp and syq are both zero.
        FieldWriter.qiz(cursor, block.sys, StringLookup.GetString(1159962950), 110);
        FieldWriter.qiz(cursor, block.syt, StringLookup.GetString(1159962965), 111);
        FieldWriter.qiz(cursor, block.syu, StringLookup.GetString(1159962976), 112);
        FieldWriter.qkd(StringLookup.GetString(1159963020), block.syv, cursor, 297);
    }

    public static int TransferBlock(StreamCursor data, StreamCursor text, ParsedRecord2 record,
                                cdfHeaderPlaceholder header)
    {
        throw null;
    }
}
