internal sealed partial class Placeholder3
{
    /// <summary>
    /// Writes the settings held in header to context as one long, fixed sequence of calls. Each
    /// call pairs a key looked up through StringResources with one header field. The release checks
    /// on context decide which entries are written, so different targets get different subsets in
    /// the same relative order. The method also writes back to header in a few places before
    /// emitting, so the caller sees those changed values after it returns.
    /// </summary>
    public static void ApplyProperties(WriteContext context,
    RecordSet2 header)
    {
        // This is the newest release gate in the method, and it comes first. Older targets skip
        // this entry entirely and start with the Release13 group below. Its trailing argument,
        // 160, is used by no other call here.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context))
        {
            Emitter.moj(StringResources.GetString(922975827), header.dje_zDASHC2KPL8TPYGH5CKPU8Z6YZYKXYEVPES_ejd, context, 160);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            // When ugl() returns true, the four fields are replaced with fixed values before they
            // are emitted. When it returns false, the values already on header are written
            // unchanged.
            if (FeatureFlags.ugl())
            {
                // These assignments change the caller's RecordSet2 itself. Anything that reads
                // these four fields after this method returns sees the replaced values, not the
                // ones it passed in.
                header.dje_z2A8WYKYWXX2KF9WEEPE4X_ejd = 412148564080;
                header.dje_zA9YKK83BTK33RK9TAAMNE_ejd = 1;
                header.dje_zY4FCK9KXBPHTX9J9MEAXF_ejd = 1;
                header.Real04 = 1;
            }
            // The emits come after the override block, so the values written are the replaced ones
            // whenever ugl() was true. Moving these four calls above the if would write the
            // original values but still leave header changed.
            Emitter.mpr(context, StringResources.GetString(922974739), header.dje_z2A8WYKYWXX2KF9WEEPE4X_ejd, 0);
            Emitter.mpr(context, StringResources.GetString(922974721), header.dje_zA9YKK83BTK33RK9TAAMNE_ejd, 0);
            Emitter.mpr(context, StringResources.GetString(922974549), header.dje_zY4FCK9KXBPHTX9J9MEAXF_ejd, 0);
            Emitter.mpr(context, StringResources.GetString(922974463), header.Real04, 0);
        }
        // IsBetween takes a lower and an upper release, so these text settings are written only for
        // targets inside that window. For Release2007 and later the same four values are written
        // again near the end through mnr.
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2004, context))
        {
            // When ugm() is true, the first text field is replaced with a resource string before
            // it is written. The new value stays on header, so the mnr write of the same field at
            // the end also sees it if both gates pass.
            if (FeatureFlags.ugm())
            {
                header.dje_zZXY25G2NHN6NUBA_ejd = StringResources.GetString(922907891);
            }
            // The same four keys are used again with mnr in the final ugi(Release2007) block. A
            // key changed here has to be changed there as well, or the two release paths would
            // write different names for the same value.
            Emitter.mnt(StringResources.GetString(922974345), header.dje_zZXY25G2NHN6NUBA_ejd, context, 0);
            Emitter.mnt(StringResources.GetString(922974328), header.Text02, context, 0);
            Emitter.mnt(StringResources.GetString(922974311), header.Text03, context, 0);
            Emitter.mnt(StringResources.GetString(922974294), header.Text04, context, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            if (FeatureFlags.ugm())
            {
                // The same ugm() check as above, here forcing UInt04 to 24 before it is written.
                // UInt05 is never overridden.
                header.UInt04 = 24;
            }
            Emitter.moh(StringResources.GetString(922974377), header.UInt04, context, 0);
            Emitter.moh(StringResources.GetString(922974361), header.UInt05, context, 0);
        }
        // UShort02 is written only when the target falls inside the Release13–Release14 window. No
        // later block writes it again.
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            Emitter.mog(StringResources.GetString(922974703), header.UShort02, context, 0);
        }
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context))
        {
            // FrameSlot01 is written only inside the Release13–Release2000 window. mna takes
            // context, the value, the key and then two integers, unlike the key-first methods
            // around it.
            Emitter.mna(context, header.FrameSlot01, StringResources.GetString(922890633), 5, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            // Char03 and Char04 are written for Release13 and later. They are split from the
            // following group by the Char05 window, so Char05 keeps its place between them for
            // targets inside that window.
            Emitter.mok(StringResources.GetString(922961059), header.Char03, context, 70);
            Emitter.mok(StringResources.GetString(922960938), header.Char04, context, 70);
        }
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            // Char05 sits between two IsAtLeast groups. For a target in the window it lands after
            // Char04 and before the Char06 key. For other targets it is left out and those
            // neighbours become adjacent.
            Emitter.mok(StringResources.GetString(922960951), header.Char05, context, 70);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            Emitter.mok(StringResources.GetString(922976254), header.dje_zCTEJF22GMNVW3GBNG42S5_ejd, context, 70);
            Emitter.mok(StringResources.GetString(922960060), header.Char07, context, 70);
            Emitter.mok(StringResources.GetString(922975843), header.Char08, context, 70);
            Emitter.mok(StringResources.GetString(922960773), header.dje_zA7E5PZV5NR28THEJ5XRMV_ejd, context, 70);
            Emitter.mok(StringResources.GetString(922975880), header.Char10, context, 70);
            Emitter.mok(StringResources.GetString(922976186), header.Char11, context, 70);
            Emitter.mok(StringResources.GetString(922960431), header.Char12, context, 70);
        }
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            Emitter.mok(StringResources.GetString(922961607), header.Char13, context, 70);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
        {
            // Char14 is written from Release2004 on. It is the only mok call in this stretch that
            // passes 0 instead of 70.
            Emitter.mok(StringResources.GetString(922974686), header.Char14, context, 0);
        }
        // Every target writes these four, whatever its release. The same holds for every call in
        // this method that has no enclosing if.
        Emitter.mok(StringResources.GetString(922974931), header.Char15, context, 70);
        Emitter.mok(StringResources.GetString(922975700), header.Char16, context, 70);
        Emitter.mok(StringResources.GetString(922961686), header.Char17, context, 70);
        Emitter.mok(StringResources.GetString(922975641), header.Char18, context, 70);
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            FeatureFlags.ugl();
            Emitter.mok(StringResources.GetString(922961646), header.Char19, context, 70);
            Emitter.mok(StringResources.GetString(922961673), header.Char20, context, 70);
        }
        // These two are written for every target. They are split from the next unconditional run
        // only by the Char23 window.
        Emitter.mok(StringResources.GetString(922960143), header.Char21, context, 70);
        Emitter.mok(StringResources.GetString(922974832), header.dje_zW5MPX3FNSTCGUL2ZUENG2_ejd, context, 70);
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            // Char23 passes 0, unlike its neighbours, and is written only inside the window.
            Emitter.mok(StringResources.GetString(922974848), header.Char23, context, 0);
        }
        Emitter.mok(StringResources.GetString(922975348), header.Char24, context, 70);
        Emitter.mok(StringResources.GetString(922959914), header.Char25, context, 70);
        Emitter.mok(StringResources.GetString(922974898), header.Char26, context, 70);
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            Emitter.mok(StringResources.GetString(922961294), header.dje_zTETYKD9VB3ULBPA_ejd, context, 70);
        }
        Emitter.mok(StringResources.GetString(922960925), header.Char28, context, 70);
        Emitter.mok(StringResources.GetString(922959988), header.Char29, context, 70);
        // UShort04 is written for every target. It sits just before the first IsAtMost gate.
        Emitter.mog(StringResources.GetString(922976206), header.UShort04, context, 70);
        // IsAtMost is used instead of IsAtLeast. Its exact meaning is not visible in this method, but it
        // gates several settings against Release14, often the same ones surrounding unconditional
        // writes.
        if (ServiceResolver.IsAtMost(FormatVersion.Release14, context))
        {
            FeatureFlags.ugl();
            Emitter.mog(StringResources.GetString(922960910), header.dje_zSADE6WEC6U6FUPNKEU8CA_ejd, context, 70);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            FeatureFlags.ugl();
            Emitter.mog(StringResources.GetString(922975278), header.UShort07, context, 70);
        }
        // These four are unconditional. They interleave with the IsAtMost(Release14) entries, so
        // targets that fail IsAtMost get only the unconditional UShorts, in the same order.
        Emitter.mog(StringResources.GetString(922960229), header.UShort08, context, 70);
        Emitter.mog(StringResources.GetString(922960216), header.UShort09, context, 70);
        Emitter.mog(StringResources.GetString(922961633), header.UShort10, context, 70);
        Emitter.mog(StringResources.GetString(922961620), header.UShort11, context, 70);
        // UShort12, UShort14 and UShort16 each alternate with an unconditional write. Removing one
        // of these ifs would move its value into every target's output at that position.
        if (ServiceResolver.IsAtMost(FormatVersion.Release14, context))
        {
            Emitter.mog(StringResources.GetString(922960044), header.UShort12, context, 70);
        }
        Emitter.mog(StringResources.GetString(922961660), header.UShort13, context, 70);
        if (ServiceResolver.IsAtMost(FormatVersion.Release14, context))
        {
            Emitter.mog(StringResources.GetString(922961334), header.UShort14, context, 70);
        }
        Emitter.mog(StringResources.GetString(922960031), header.UShort15, context, 70);
        if (ServiceResolver.IsAtMost(FormatVersion.Release14, context))
        {
            Emitter.mog(StringResources.GetString(922959945), header.UShort16, context, 70);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
        {
            // These three moh writes, and UInt10–UInt12 further down, appear only from Release2004
            // on. Both groups pass 0.
            Emitter.moh(StringResources.GetString(922974669), header.UInt06, context, 0);
            Emitter.moh(StringResources.GetString(922974652), header.UInt07, context, 0);
            Emitter.moh(StringResources.GetString(922974635), header.UInt08, context, 0);
        }
        FeatureFlags.ugm();
        // From here through Real25, every write is unconditional. The mog calls pass 70, and the
        // mpr calls pass 40, except Real11.
        Emitter.mog(StringResources.GetString(922975061), header.UShort17, context, 70);
        Emitter.mog(StringResources.GetString(922975048), header.UShort18, context, 70);
        Emitter.mog(StringResources.GetString(922975035), header.UShort19, context, 70);
        Emitter.mog(StringResources.GetString(922975022), header.UShort20, context, 70);
        Emitter.mog(StringResources.GetString(922975009), header.UShort21, context, 70);
        Emitter.mog(StringResources.GetString(922975626), header.UShort22, context, 70);
        Emitter.mog(StringResources.GetString(922975497), header.UShort23, context, 70);
        Emitter.mog(StringResources.GetString(922975485), header.UShort24, context, 70);
        Emitter.mog(StringResources.GetString(922975512), header.UShort25, context, 70);
        Emitter.mog(StringResources.GetString(922975542), header.UShort26, context, 70);
        Emitter.mog(StringResources.GetString(922975527), header.UShort27, context, 70);
        Emitter.mog(StringResources.GetString(922975609), header.UShort28, context, 70);
        Emitter.mog(StringResources.GetString(922975787), header.UShort29, context, 70);
        Emitter.mog(StringResources.GetString(922975772), header.UShort30, context, 70);
        Emitter.mog(StringResources.GetString(922975076), header.UShort31, context, 70);
        Emitter.mog(StringResources.GetString(922960187), header.UShort32, context, 70);
        Emitter.mog(StringResources.GetString(922960518), header.UShort33, context, 70);
        Emitter.mog(StringResources.GetString(922961378), header.dje_zFRSARDBSTN7FWYZ_ejd, context, 70);
        Emitter.mog(StringResources.GetString(922975410), header.dje_zWRCA3GY9EPN4M23D7YKM5_ejd, context, 70);
        Emitter.mpr(context, StringResources.GetString(922960306), header.Real05, 40);
        Emitter.mpr(context, StringResources.GetString(922975395), header.dje_zSV5ACDUG9DZB4FGHZF95S_ejd, 40);
        Emitter.mpr(context, StringResources.GetString(922975293), header.Real07, 40);
        Emitter.mpr(context, StringResources.GetString(922975716), header.Real08, 40);
        Emitter.mpr(context, StringResources.GetString(922960789), header.Real09, 40);
        Emitter.mpr(context, StringResources.GetString(922975364), header.Real10, 40);
        // Real11 passes 50, the only mpr call in this run that does not pass 40.
        Emitter.mpr(context, StringResources.GetString(922961700), header.Real11, 50);
        Emitter.mpr(context, StringResources.GetString(922960018), header.Real12, 40);
        Emitter.mpr(context, StringResources.GetString(922976239), header.Real13, 40);
        Emitter.mpr(context, StringResources.GetString(922974996), header.Real14, 40);
        Emitter.mpr(context, StringResources.GetString(922974983), header.dje_z8J5DPACHDSLFL8A_ejd, 40);
        Emitter.mpr(context, StringResources.GetString(922974970), header.Real16, 40);
        Emitter.mpr(context, StringResources.GetString(922974957), header.Real17, 40);
        Emitter.mpr(context, StringResources.GetString(922974944), header.Real18, 40);
        Emitter.mpr(context, StringResources.GetString(922961467), header.Real19, 40);
        Emitter.mpr(context, StringResources.GetString(922961452), header.Real20, 40);
        Emitter.mpr(context, StringResources.GetString(922961437), header.Real21, 40);
        Emitter.mpr(context, StringResources.GetString(922961422), header.Real22, 40);
        Emitter.mpr(context, StringResources.GetString(922960804), header.Real23, 40);
        Emitter.mpr(context, StringResources.GetString(922961364), header.dje_zGEFU6ECGYX9MEE7YATCTC_ejd, 40);
        Emitter.mpr(context, StringResources.GetString(922961539), header.Real25, 40);
        // IsBefore gates on Release2007 from the other side of IsAtLeast, so this text is written here only
        // for the older targets. For newer ones the same value is written through mnr in the final
        // block.
        if (ServiceResolver.IsBefore(FormatVersion.Release2007, context))
        {
            // Text05 is written here with mnt only when IsBefore(Release2007) holds. The same key
            // is written with mnr at the end when ugi(Release2007) holds.
            Emitter.mnt(StringResources.GetString(922960154), header.Text05, context, 1);
        }
        // SegmentA and SegmentB come before the Release2004 UInt10–UInt12 group, and SegmentE and
        // SegmentF come after it. Targets below Release2004 get the four segments back to back.
        Emitter.mpk(context, StringResources.GetString(922975459), header.SegmentA, 40);
        Emitter.mpk(context, StringResources.GetString(922975426), header.SegmentB, 40);
        ServiceResolver.IsAtLeast(FormatVersion.Release13, context);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
        {
            Emitter.moh(StringResources.GetString(922974600), header.UInt10, context, 0);
            Emitter.moh(StringResources.GetString(922974583), header.UInt11, context, 0);
            Emitter.moh(StringResources.GetString(922974566), header.UInt12, context, 0);
        }
        Emitter.mpk(context, StringResources.GetString(922975473), header.SegmentE, 40);
        Emitter.mpk(context, StringResources.GetString(922975443), header.SegmentF, 40);
        // Table01 is written for every target through mmx. mmx takes context, the key and the
        // value, then an integer.
        Emitter.mmx(context, StringResources.GetString(922961553), header.Table01, 0);
        // mqy takes context, the value and the key, then two integers, both 0 here.
        Emitter.mqy(context, header.FrameA, StringResources.GetString(922891492), 0, 0);
        Emitter.mna(context, header.FrameB, StringResources.GetString(922961407), 5, 8);
        Emitter.mna(context, header.FrameC, StringResources.GetString(922975380), 5, 7);
        Emitter.mna(context, header.FrameD, StringResources.GetString(922961523), 5, 6);
        // This gate uses FeatureFlags.ugi rather than ServiceResolver. The same check with
        // Release2007 guards the closing mnr block, so FrameE and that block depend on one test.
        if (FeatureFlags.ugi(FormatVersion.Release2007, context))
        {
            Emitter.mna(context, header.FrameE, StringResources.GetString(922961394), 5, 0);
        }
        Emitter.mna(context, header.FrameF, StringResources.GetString(922890665), 5, 2);
        Emitter.mna(context, header.FrameG, StringResources.GetString(922961349), 5, 2);
        // Real26 is written from Release2000 on and passes 0, unlike the 40 used by most mpr
        // calls.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            Emitter.mpr(context, StringResources.GetString(922976120), header.Real26, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            // The Release13 group runs as three mne writes, two mnl writes, one mpr, three mne and
            // one mna. The unconditional group at HeaderM repeats that same shape with different
            // fields.
            Emitter.mne(context, header.HeaderA, StringResources.GetString(922959929), 10);
            Emitter.mne(context, header.HeaderB, StringResources.GetString(922959959), 10);
            Emitter.mne(context, header.dje_zGSSUB2257PSVZYZ_ejd, StringResources.GetString(922959973), 10);
            Emitter.mnl(context, header.BlockA, StringResources.GetString(922959884), 10);
            Emitter.mnl(context, header.dje_zB5MLENSWLH6AAVQ_ejd, StringResources.GetString(922959898), 10);
            Emitter.mpr(context, StringResources.GetString(922960005), header.Real27, 40);
            Emitter.mne(context, header.HeaderD, StringResources.GetString(922976074), 10);
            Emitter.mne(context, header.dje_zZYPBQVY3CNRMNS6WJPRVE_ejd, StringResources.GetString(922975910), 10);
            Emitter.mne(context, header.HeaderF, StringResources.GetString(922975895), 10);
            Emitter.mna(context, header.FrameH, StringResources.GetString(922976089), 5, 2);
        }
        if (FeatureFlags.ugi(FormatVersion.Release2000, context))
        {
            // This ugi(Release2000) group runs as mna, mog, mna, then six mne writes. The second
            // ugi(Release2000) group below has the same shape, but its mog passes 70 where this
            // one passes 0.
            Emitter.mna(context, header.FrameJ, StringResources.GetString(922975949), 5, 2);
            Emitter.mog(StringResources.GetString(922975930), header.UShort37, context, 0);
            Emitter.mna(context, header.dje_z59NC72HV83FCEEREVF5EE_ejd, StringResources.GetString(922976104), 5, 2);
            Emitter.mne(context, header.HeaderG, StringResources.GetString(922975966), 10);
            Emitter.mne(context, header.HeaderH, StringResources.GetString(922976042), 10);
            Emitter.mne(context, header.HeaderI, StringResources.GetString(922976003), 10);
            Emitter.mne(context, header.HeaderJ, StringResources.GetString(922975985), 10);
            Emitter.mne(context, header.HeaderK, StringResources.GetString(922976022), 10);
            Emitter.mne(context, header.HeaderL, StringResources.GetString(922976060), 10);
        }
        // Unlike the matching group above, which needs Release13, these writes are not gated, so
        // every target receives them.
        Emitter.mne(context, header.HeaderM, StringResources.GetString(922936476), 10);
        Emitter.mne(context, header.HeaderN, StringResources.GetString(922936356), 10);
        Emitter.mne(context, header.HeaderO, StringResources.GetString(922936343), 10);
        Emitter.mnl(context, header.BlockC, StringResources.GetString(922936462), 10);
        Emitter.mnl(context, header.BlockD, StringResources.GetString(922936449), 10);
        Emitter.mpr(context, StringResources.GetString(922960849), header.Real28, 40);
        Emitter.mne(context, header.HeaderR, StringResources.GetString(922936436), 10);
        Emitter.mne(context, header.dje_z24KD6UF3K39BLAQ_ejd, StringResources.GetString(922936423), 10);
        Emitter.mne(context, header.HeaderT, StringResources.GetString(922936409), 10);
        Emitter.mna(context, header.FrameK, StringResources.GetString(922975213), 5, 2);
        if (FeatureFlags.ugi(FormatVersion.Release2000, context))
        {
            Emitter.mna(context, header.FrameM, StringResources.GetString(922975094), 5, 2);
            // UShort42 passes 70. The mog in the matching earlier group passes 0.
            Emitter.mog(StringResources.GetString(922936375), header.UShort42, context, 70);
            Emitter.mna(context, header.FrameL, StringResources.GetString(922975227), 5, 2);
            Emitter.mne(context, header.HeaderU, StringResources.GetString(922975110), 10);
            Emitter.mne(context, header.HeaderV, StringResources.GetString(922975182), 10);
            Emitter.mne(context, header.HeaderW, StringResources.GetString(922975145), 10);
            Emitter.mne(context, header.HeaderX, StringResources.GetString(922975128), 10);
            Emitter.mne(context, header.dje_z8Q3QUAT4SQ6UDYA7ZKW6F_ejd, StringResources.GetString(922975163), 10);
            Emitter.mne(context, header.HeaderZ, StringResources.GetString(922975199), 10);
            // The Text06 and Text07 settings are written here only for releases that pass IsBefore for
            // Release2007. They are written again, still through mnt, in the Release13–Release14
            // block, and through mnr for Release2007 and later.
            if (ServiceResolver.IsBefore(FormatVersion.Release2007, context))
            {
                Emitter.mnt(StringResources.GetString(922911715), header.Text06, context, 1);
                Emitter.mnt(StringResources.GetString(922911701), header.Text07, context, 1);
            }
        }
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            // Most keys in this window are reused by the Release2000 blocks further down. For
            // example, the Char30 key here is written again at the Release2000 block. A target
            // that passes both IsBetween(Release13, Release14) and IsAtLeast(Release2000) would
            // therefore have that key written twice.
            Emitter.mok(StringResources.GetString(922912332), header.Char30, context, 70);
            Emitter.mok(StringResources.GetString(922912319), header.Char31, context, 70);
            Emitter.mok(StringResources.GetString(922912306), header.Char32, context, 70);
            Emitter.mok(StringResources.GetString(922912293), header.Char33, context, 70);
            Emitter.mok(StringResources.GetString(922912280), header.Char34, context, 70);
            Emitter.mok(StringResources.GetString(922912267), header.Char35, context, 70);
            Emitter.mok(StringResources.GetString(922912254), header.Char36, context, 70);
            Emitter.mok(StringResources.GetString(922912241), header.Char37, context, 70);
            Emitter.mok(StringResources.GetString(922912227), header.Char38, context, 70);
            Emitter.mok(StringResources.GetString(922912214), header.Char39, context, 70);
            Emitter.mok(StringResources.GetString(922912201), header.Char40, context, 70);
            // The mob calls pass one extra StringResources entry, the same one for every mob call
            // here. Where the Release2000 blocks write these keys, they use mog without that
            // argument.
            Emitter.mob(StringResources.GetString(922912187), header.UShort43, context, StringResources.GetString(922894110), 70);
            Emitter.mob(StringResources.GetString(922912173), header.UShort44, context, StringResources.GetString(922894110), 70);
            Emitter.mok(StringResources.GetString(922912160), header.Char41, context, 70);
            Emitter.mok(StringResources.GetString(922912147), header.Char42, context, 70);
            Emitter.mob(StringResources.GetString(922912134), header.UShort45, context, StringResources.GetString(922894110), 70);
            Emitter.mob(StringResources.GetString(922912120), header.UShort46, context, StringResources.GetString(922894110), 70);
            // UShort47 and UShort52 are written only inside this window. No Release2000 block
            // writes their keys.
            Emitter.mob(StringResources.GetString(922912106), header.UShort47, context, StringResources.GetString(922894110), 70);
            Emitter.mok(StringResources.GetString(922912093), header.Char43, context, 70);
            Emitter.mob(StringResources.GetString(922912080), header.dje_z3R9QEG6KQW4TYPA_ejd, context, StringResources.GetString(922894110), 70);
            // The Release2000 block writes these two keys from UShort69 and UShort70 rather than
            // UShort49 and UShort50. The same key can therefore carry a different field depending
            // on which path the target takes.
            Emitter.mob(StringResources.GetString(922912066), header.UShort49, context, StringResources.GetString(922894110), 70);
            Emitter.mob(StringResources.GetString(922912052), header.UShort50, context, StringResources.GetString(922894110), 70);
            Emitter.mob(StringResources.GetString(922912037), header.dje_zCSS35X53NDK2PL2_ejd, context, StringResources.GetString(922894110), 70);
            Emitter.mog(StringResources.GetString(922912024), header.UShort52, context, 70);
            Emitter.mog(StringResources.GetString(922912010), header.UShort53, context, 70);
            Emitter.mog(StringResources.GetString(922911995), header.UShort54, context, 70);
            Emitter.mog(StringResources.GetString(922911982), header.UShort55, context, 70);
            Emitter.mog(StringResources.GetString(922911968), header.UShort56, context, 70);
            Emitter.mog(StringResources.GetString(922911954), header.UShort57, context, 70);
            // FrameN and its key are written again at the start of the Release2000 frame group,
            // with the same trailing 5, 7.
            Emitter.mna(context, header.FrameN, StringResources.GetString(922911354), 5, 7);
        }
        // Real31 to Real39 are written for every target, between the release-window Char block and
        // the Release2007 group.
        Emitter.mpr(context, StringResources.GetString(922911939), header.Real31, 40);
        Emitter.mpr(context, StringResources.GetString(922911924), header.Real32, 40);
        Emitter.mpr(context, StringResources.GetString(922911911), header.Real33, 40);
        Emitter.mpr(context, StringResources.GetString(922911898), header.Real34, 40);
        Emitter.mpr(context, StringResources.GetString(922911885), header.Real35, 40);
        Emitter.mpr(context, StringResources.GetString(922911872), header.Real36, 40);
        Emitter.mpr(context, StringResources.GetString(922911859), header.Real37, 40);
        Emitter.mpr(context, StringResources.GetString(922911846), header.Real38, 40);
        Emitter.mpr(context, StringResources.GetString(922911834), header.Real39, 40);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            // This Release2007 group is the only place Real40, Real41, UShort58 and Table02 are
            // written.
            Emitter.mpr(context, StringResources.GetString(922911549), header.Real40, 40);
            Emitter.mpr(context, StringResources.GetString(922911536), header.Real41, 40);
            Emitter.mog(StringResources.GetString(922911520), header.UShort58, context, 70);
            Emitter.mmx(context, StringResources.GetString(922911505), header.Table02, 70);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            // Only Char30–Char35 are written here. Char36–Char40 come later, after Real50, so the
            // Release2000 path splits what the Release13–Release14 window writes as one run.
            Emitter.mok(StringResources.GetString(922912332), header.Char30, context, 70);
            Emitter.mok(StringResources.GetString(922912319), header.Char31, context, 70);
            Emitter.mok(StringResources.GetString(922912306), header.Char32, context, 70);
            Emitter.mok(StringResources.GetString(922912293), header.Char33, context, 70);
            Emitter.mok(StringResources.GetString(922912280), header.Char34, context, 70);
            Emitter.mok(StringResources.GetString(922912267), header.Char35, context, 70);
            // These keys were written with mob in the window block. Here they use mog, and
            // UShort59 is added, which that block never writes.
            Emitter.mog(StringResources.GetString(922912037), header.dje_zCSS35X53NDK2PL2_ejd, context, 70);
            Emitter.mog(StringResources.GetString(922912173), header.UShort44, context, 70);
            Emitter.mog(StringResources.GetString(922911487), header.UShort59, context, 70);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            Emitter.mog(StringResources.GetString(922911473), header.dje_zSQHA5GMRXWC8SYG5W67ES_ejd, context, 70);
        }
        // These eight are written for every target. They come before the ugk text window.
        Emitter.mpr(context, StringResources.GetString(922911822), header.Real42, 40);
        Emitter.mpr(context, StringResources.GetString(922911809), header.Real43, 40);
        Emitter.mpr(context, StringResources.GetString(922911796), header.Real44, 40);
        Emitter.mpr(context, StringResources.GetString(922911783), header.Real45, 40);
        Emitter.mpr(context, StringResources.GetString(922911769), header.Real46, 40);
        Emitter.mpr(context, StringResources.GetString(922911755), header.dje_z7S2BLYQW8FXLUBA_ejd, 40);
        Emitter.mpr(context, StringResources.GetString(922911742), header.Real48, 40);
        Emitter.mpr(context, StringResources.GetString(922911728), header.dje_zCM4R55J44G3ENGA_ejd, 40);
        // FeatureFlags.ugk takes a release range like IsBetween, so this is another versioned window.
        if (FeatureFlags.ugk(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            // Text10, Text11 and Text12 are written only here, inside the ugk window. Text06 and
            // Text07 also appear under IsBefore(Release2007) and in the final mnr block.
            Emitter.mnt(StringResources.GetString(922911715), header.Text06, context, 1);
            Emitter.mnt(StringResources.GetString(922911701), header.Text07, context, 1);
            Emitter.mnt(StringResources.GetString(922911686), header.Text10, context, 1);
            Emitter.mnt(StringResources.GetString(922911671), header.Text11, context, 1);
            Emitter.mnt(StringResources.GetString(922911655), header.Text12, context, 1);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            Emitter.mpr(context, StringResources.GetString(922911457), header.Real50, 40);
            // Char36 follows Real50 here, and UShort43 sits between Char36 and Char37. This
            // differs from the order used inside the Release13–Release14 window.
            Emitter.mok(StringResources.GetString(922912254), header.Char36, context, 70);
            Emitter.mog(StringResources.GetString(922912187), header.UShort43, context, 70);
            Emitter.mok(StringResources.GetString(922912241), header.Char37, context, 70);
            Emitter.mok(StringResources.GetString(922912227), header.Char38, context, 70);
            Emitter.mok(StringResources.GetString(922912214), header.Char39, context, 70);
            Emitter.mok(StringResources.GetString(922912201), header.Char40, context, 70);
        }
        // The three tables are written for every target with mmx, all passing 70.
        Emitter.mmx(context, StringResources.GetString(922911591), header.Table03, 70);
        Emitter.mmx(context, StringResources.GetString(922911577), header.Table04, 70);
        Emitter.mmx(context, StringResources.GetString(922911563), header.Table05, 70);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            Emitter.mog(StringResources.GetString(922911441), header.UShort64, context, 70);
            // UShort54–UShort57 come before UShort53 here. In the window block UShort53 comes
            // first, so the two paths lay out these keys in different orders.
            Emitter.mog(StringResources.GetString(922911995), header.UShort54, context, 70);
            Emitter.mog(StringResources.GetString(922911982), header.UShort55, context, 70);
            Emitter.mog(StringResources.GetString(922911968), header.UShort56, context, 70);
            Emitter.mog(StringResources.GetString(922911954), header.UShort57, context, 70);
            Emitter.mog(StringResources.GetString(922912010), header.UShort53, context, 70);
            Emitter.mog(StringResources.GetString(922911427), header.UShort65, context, 70);
            Emitter.mog(StringResources.GetString(922911413), header.UShort66, context, 70);
            Emitter.mog(StringResources.GetString(922911398), header.UShort67, context, 70);
            Emitter.mog(StringResources.GetString(922911384), header.UShort68, context, 70);
            Emitter.mog(StringResources.GetString(922912120), header.UShort46, context, 70);
            Emitter.mok(StringResources.GetString(922912160), header.Char41, context, 70);
            Emitter.mok(StringResources.GetString(922912147), header.Char42, context, 70);
            Emitter.mog(StringResources.GetString(922912134), header.UShort45, context, 70);
            Emitter.mog(StringResources.GetString(922912080), header.dje_z3R9QEG6KQW4TYPA_ejd, context, 70);
            Emitter.mog(StringResources.GetString(922912066), header.UShort69, context, 70);
            Emitter.mog(StringResources.GetString(922912052), header.UShort70, context, 70);
            Emitter.mok(StringResources.GetString(922912093), header.Char43, context, 70);
            Emitter.mog(StringResources.GetString(922911369), header.UShort71, context, 70);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            Emitter.mok(StringResources.GetString(922911339), header.Char44, context, 70);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            // Char45, Real51 and Real52 are written only from Release2010 on. They are the last
            // gated group before the frame writes.
            Emitter.mok(StringResources.GetString(922911324), header.Char45, context, 70);
            Emitter.mpr(context, StringResources.GetString(922911302), header.Real51, 40);
            Emitter.mpr(context, StringResources.GetString(922911270), header.Real52, 40);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            // FrameN uses the same key and integers as in the window block. A target passing both
            // gates gets it twice.
            Emitter.mna(context, header.FrameN, StringResources.GetString(922911354), 5, 7);
            Emitter.mna(context, header.FrameO, StringResources.GetString(922911218), 5, 1);
            Emitter.mna(context, header.FrameP, StringResources.GetString(922911202), 5, 1);
            Emitter.mna(context, header.FrameQ, StringResources.GetString(922911189), 5, 1);
            Emitter.mna(context, header.FrameR, StringResources.GetString(922911175), 5, 1);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            // These three Release2007 frames all pass 5, 6 as their trailing integers.
            Emitter.mna(context, header.FrameS, StringResources.GetString(922911161), 5, 6);
            Emitter.mna(context, header.FrameT, StringResources.GetString(922911146), 5, 6);
            Emitter.mna(context, header.dje_z7RCXJ5EP54TFB2Y9LFYS5_ejd, StringResources.GetString(922911131), 5, 6);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            // FeatureFlags.uha takes the same argument order as the key-first Emitter methods:
            // key, value, context, integer.
            FeatureFlags.uha(StringResources.GetString(922911244), header.Short01, context, 70);
            FeatureFlags.uha(StringResources.GetString(922911231), header.Short02, context, 70);
        }
        // Most of these unconditional frames pass 3 where other mna calls pass 5. FrameAC and the
        // three frames after the window pass 5.
        Emitter.mna(context, header.FrameV, StringResources.GetString(922942075), 3, 0);
        Emitter.mna(context, header.FrameW, StringResources.GetString(922942048), 3, 0);
        Emitter.mna(context, header.dje_zJQP8V9G7FDDL5D9CEBN5F_ejd, StringResources.GetString(922942021), 3, 0);
        Emitter.mna(context, header.FrameY, StringResources.GetString(922941994), 3, 0);
        Emitter.mna(context, header.FrameZ, StringResources.GetString(922941967), 3, 0);
        Emitter.mna(context, header.FrameAA, StringResources.GetString(922941941), 3, 0);
        Emitter.mna(context, header.FrameAB, StringResources.GetString(922941916), 3, 0);
        Emitter.mna(context, header.FrameAC, StringResources.GetString(922941889), 5, 0);
        Emitter.mna(context, header.FrameAD, StringResources.GetString(922941862), 3, 0);
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context))
        {
            // This frame is written only inside the Release13–Release2000 window, in the middle of
            // otherwise unconditional frames.
            Emitter.mna(context, header.dje_zJD7SHRU978WM2G8VHJ8BC_ejd, StringResources.GetString(922941832), 3, 0);
        }
        Emitter.mna(context, header.FrameAF, StringResources.GetString(922941745), 5, 0);
        Emitter.mna(context, header.FrameAG, StringResources.GetString(922941778), 5, 0);
        Emitter.mna(context, header.FrameAH, StringResources.GetString(922941808), 5, 0);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            FeatureFlags.ugm();
            Emitter.mog(StringResources.GetString(922975262), header.UShort72, context, 70);
            Emitter.mog(StringResources.GetString(922975244), header.UShort73, context, 70);
            if (ServiceResolver.IsBefore(FormatVersion.Release2007, context))
            {
                // These two fields are written with mnt only for Release2000 targets below
                // Release2007. For targets where ugi(Release2007) holds, the final block writes
                // the same keys with mnr.
                Emitter.mnt(StringResources.GetString(922960680), header.dje_z95VVPUY2HAKM7DZFN7TKSRKT9L9A_ejd, context, 1);
                Emitter.mnt(StringResources.GetString(922975559), header.Text16, context, 1);
            }
            Emitter.mna(context, header.FrameAI, StringResources.GetString(922961243), 5, 0);
            Emitter.mna(context, header.FrameAJ, StringResources.GetString(922961166), 5, 0);
            Emitter.mna(context, header.FrameAK, StringResources.GetString(922961136), 5, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
        {
            Emitter.mna(context, header.FrameAL, StringResources.GetString(922961192), 5, 0);
            Emitter.mna(context, header.FrameAM, StringResources.GetString(922961266), 5, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            Emitter.mna(context, header.FrameAN, StringResources.GetString(922961105), 5, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context))
        {
            Emitter.mna(context, header.FrameAP, StringResources.GetString(922974531), 5, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            // ugz takes key, value, context and an integer, like the Emitter key-first calls, and
            // writes UInt13.
            FeatureFlags.ugz(StringResources.GetString(922960736), header.UInt13, context, 70);
            var num = FeatureFlags.ufx;
            Emitter.mog(StringResources.GetString(922960645), header.UShort74, context, 70);
            Emitter.mog(StringResources.GetString(922961483), header.UShort75, context, 70);
            // FrameAQ depends on the value just written. With UShort75 equal to 3, FrameAQ follows
            // it. With 2 or any other value, it is left out. The check reads header after the
            // write, so it sees any value mog received.
            if (header.UShort75 == 3)
            {
                Emitter.mna(context, header.FrameAQ, StringResources.GetString(922961321), 5, 0);
            }
            if (ServiceResolver.IsBefore(FormatVersion.Release2007, context))
            {
                // These two mnt calls pass 2. The mnr writes of the same keys at the end pass 1.
                Emitter.mnt(StringResources.GetString(922960758), header.Text17, context, 2);
                Emitter.mnt(StringResources.GetString(922974916), header.dje_zYPL2XPEMSAT6HN2ZFLN5C_ejd, context, 2);
            }
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
        {
            // The moe calls in this group pass 280, except Char55, which passes 290.
            Emitter.moe(StringResources.GetString(922975656), header.Char53, context, 280);
            Emitter.moe(StringResources.GetString(922960660), header.Char54, context, 280);
            Emitter.moe(StringResources.GetString(922960695), header.Char55, context, 290);
            Emitter.moe(StringResources.GetString(922974816), header.Char56, context, 280);
            Emitter.moe(StringResources.GetString(922887037), header.Char57, context, 280);
            Emitter.moe(StringResources.GetString(922960724), header.Char58, context, 280);
            Emitter.mog(StringResources.GetString(922960107), header.UShort76, context, 70);
            // UShort77 passes 280, unlike the 70 used by nearly every other mog call.
            Emitter.mog(StringResources.GetString(922960568), header.UShort77, context, 280);
            Emitter.moe(StringResources.GetString(922960092), header.Char59, context, 280);
            Emitter.moe(StringResources.GetString(922960544), header.Char60, context, 280);
            if (ServiceResolver.IsBefore(FormatVersion.Release2007, context))
            {
                // Text19 is written with mnt only for Release2004 targets below Release2007. The
                // final block writes it with mnr.
                Emitter.mnt(StringResources.GetString(922976224), header.Text19, context, 1);
            }
        }

        // These five frames are written for every target, after all the Release2000 and
        // Release2004 groups.
        Emitter.mna(context, header.FrameAR, StringResources.GetString(922927926), 5, 0);
        Emitter.mna(context, header.FrameAS, StringResources.GetString(922927900), 5, 0);
        Emitter.mna(context, header.FrameAT, StringResources.GetString(922960272), 5, 0);
        Emitter.mna(context, header.FrameAU, StringResources.GetString(922960292), 5, 0);
        Emitter.mna(context, header.FrameAV, StringResources.GetString(922960252), 5, 0);
        // This is the largest Release2007 group. Its mixed calls keep their relative order for
        // every target at or above that release.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            FeatureFlags.ugl();
            Emitter.mok(StringResources.GetString(922961592), header.Char61, context, 290);
            Emitter.moh(StringResources.GetString(922974514), header.UInt14, context, 0);
            Emitter.moh(StringResources.GetString(922974497), header.UInt15, context, 0);
            Emitter.mpr(context, StringResources.GetString(922974480), header.Real53, 0);
            Emitter.mpr(context, StringResources.GetString(922975577), header.Real54, 40);
            Emitter.mpr(context, StringResources.GetString(922975592), header.Real55, 40);
            Emitter.mpr(context, StringResources.GetString(922974787), header.Real56, 40);
            Emitter.mpr(context, StringResources.GetString(922960472), header.dje_zH786VZ9XCVGHL4Y9BSFDE_ejd, 40);
            Emitter.mpr(context, StringResources.GetString(922961572), header.Real58, 40);
            Emitter.moe(StringResources.GetString(922975672), header.Char62, context, 280);
            Emitter.moe(StringResources.GetString(922975731), header.Char63, context, 280);
            Emitter.mpr(context, StringResources.GetString(922976153), header.Real59, 40);
            Emitter.mpr(context, StringResources.GetString(922976170), header.Real60, 40);
            Emitter.mpr(context, StringResources.GetString(922960416), header.Real61, 40);
            Emitter.mpr(context, StringResources.GetString(922960401), header.Real62, 40);
            Emitter.mpr(context, StringResources.GetString(922960386), header.dje_zDEKNC9YGS8MFU5FVETPDA_ejd, 40);
            Emitter.mpr(context, StringResources.GetString(922960371), header.Real64, 40);
            Emitter.mog(StringResources.GetString(922960338), header.UShort78, context, 70);
            Emitter.moe(StringResources.GetString(922960356), header.Char64, context, 280);
            Emitter.mpr(context, StringResources.GetString(922960487), header.Real65, 40);
            Emitter.mpr(context, StringResources.GetString(922960322), header.Real66, 40);
            Emitter.mpr(context, StringResources.GetString(922960128), header.Real67, 40);
            // UInt16 is cast to int before being handed to ugy. Its value reaches ugy as an int,
            // not in the field's own type.
            FeatureFlags.ugy(StringResources.GetString(922975308), (int)header.UInt16, context, 70);
            Emitter.moe(StringResources.GetString(922960455), header.Char65, context, 280);
            Emitter.moe(StringResources.GetString(922975333), header.Char66, context, 280);
            Emitter.moe(StringResources.GetString(922960882), header.dje_zBKLGAF9DG8PCKU8NJUN5S_ejd, context, 280);
            Emitter.moe(StringResources.GetString(922961281), header.Char68, context, 280);
            // Like Char61 at the start of this group, this mok passes 290 instead of 70.
            Emitter.mok(StringResources.GetString(922975864), header.dje_zLP8CNNPW2R72S7ETEPY4STPSGWXA_ejd, context, 290);
            Emitter.mmx(context, StringResources.GetString(922960630), header.Table06, 62);
            // The three frames pass 345, 346 and 349 as their last integer, values used nowhere
            // else in the method.
            Emitter.mna(context, header.FrameAW, StringResources.GetString(922960609), 5, 345);
            Emitter.mna(context, header.FrameAX, StringResources.GetString(922960588), 5, 346);
            Emitter.mna(context, header.FrameAY, StringResources.GetString(922960895), 5, 349);
            Emitter.moe(StringResources.GetString(922961308), header.Char70, context, 280);
            Emitter.mpr(context, StringResources.GetString(922975757), header.Real68, 40);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            // These four Release13 writes come after every newer group, so Release13-and-later
            // targets always end their mog output here, before the closing mnr block.
            Emitter.mog(StringResources.GetString(922974445), header.UShort79, context, 0);
            Emitter.mog(StringResources.GetString(922974428), header.UShort80, context, 0);
            Emitter.mog(StringResources.GetString(922974411), header.dje_zUNDE7WPJKJRFAGZ_ejd, context, 0);
            Emitter.mog(StringResources.GetString(922974394), header.UShort82, context, 0);
        }
        if (FeatureFlags.ugi(FormatVersion.Release2007, context))
        {
            // The mnr counterparts of the earlier mnt writes are collected here and reuse the same
            // keys. Text05, for example, is written with mnt when IsBefore(Release2007) holds and
            // with mnr here when ugi(Release2007) holds, so a target's path decides which method
            // writes it.
            Emitter.mnr(StringResources.GetString(922974345), header.dje_zZXY25G2NHN6NUBA_ejd, context, 0);
            Emitter.mnr(StringResources.GetString(922974328), header.Text02, context, 0);
            Emitter.mnr(StringResources.GetString(922974311), header.Text03, context, 0);
            Emitter.mnr(StringResources.GetString(922974294), header.Text04, context, 0);
            Emitter.mnr(StringResources.GetString(922960154), header.Text05, context, 1);
            Emitter.mnr(StringResources.GetString(922911715), header.Text06, context, 1);
            Emitter.mnr(StringResources.GetString(922911701), header.Text07, context, 1);
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
            {
                // Text13 and Text14 are written only here, and only from Release2010 on. They have
                // no mnt counterpart and pass 70 rather than 0 or 1.
                Emitter.mnr(StringResources.GetString(922911286), header.Text13, context, 70);
                Emitter.mnr(StringResources.GetString(922911257), header.Text14, context, 70);
            }
            Emitter.mnr(StringResources.GetString(922960680), header.dje_z95VVPUY2HAKM7DZFN7TKSRKT9L9A_ejd, context, 1);
            Emitter.mnr(StringResources.GetString(922975559), header.Text16, context, 1);
            // These keys were written earlier with mnt passing 2. Here mnr passes 1, like the
            // other text writes in this block.
            Emitter.mnr(StringResources.GetString(922960758), header.Text17, context, 1);
            Emitter.mnr(StringResources.GetString(922974916), header.dje_zYPL2XPEMSAT6HN2ZFLN5C_ejd, context, 1);
            Emitter.mnr(StringResources.GetString(922976224), header.Text19, context, 1);
        }
    }
}
