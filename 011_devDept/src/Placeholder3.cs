/*
 * Fills the fields of file.VerticalData by taking values one after another from the context
 * reader. Values named as handles go through handleContext via qsk and qsm, and the last block
 * takes text through stringContext. Every read is gated by a version test on context (IsAtLeast,
 * IsBetween, IsAtMost, IsBefore) or by a FeatureFlags check, and the chain of gates fixes where
 * each value sits. Moving, dropping or adding a read shifts every value after it. Several fields
 * are filled in more than one version range, by different readers.
 */
using System;

internal sealed partial class Placeholder3 {
  // Methods
  public static void WriteFields(WriteContext context, WriteContext handleContext, WriteContext stringContext, FontFile file) {
    // owner is null here and is never reassigned, so every qsm, qsk, ResolveHandle and qrv call
    // below receives a null owner.
    ObjectRecord owner = (ObjectRecord) null;
    // From Release2013 the first value comes straight from PrimitiveReader.rmu and is assigned
    // rather than passed by ref, so the field's earlier content is replaced outright.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context))
      file.VerticalData.dje_zDASHC2KPL8TPYGH5CKPU8Z6YZYKXYEVPES_ejd = PrimitiveReader.rmu(context);
    if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
      // When CanSkipEntity returns true, the four fields get preset values just before they go by
      // ref into ReadRangedDouble. With the flag false they enter the reads holding whatever they
      // already had. Three of the presets are 1.0.
      if (FeatureFlags.CanSkipEntity()) {
        file.VerticalData.dje_z2A8WYKYWXX2KF9WEEPE4X_ejd = 412148564080ul;
        file.VerticalData.dje_zA9YKK83BTK33RK9TAAMNE_ejd = 1.0;
        file.VerticalData.dje_zY4FCK9KXBPHTX9J9MEAXF_ejd = 1.0;
        file.VerticalData.dje_z2K7JGUJGZQY8VKGNZM7HX_ejd = 1.0;
      }
      // These four doubles are read in this fixed order, each with 0 as the middle argument,
      // unlike the 40 that most ReadRangedDouble calls further down pass.
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z2A8WYKYWXX2KF9WEEPE4X_ejd, 0, context);
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zA9YKK83BTK33RK9TAAMNE_ejd, 0, context);
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zY4FCK9KXBPHTX9J9MEAXF_ejd, 0, context);
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z2K7JGUJGZQY8VKGNZM7HX_ejd, 0, context);
    }
    // These four text fields are read inline only in the Release13 to Release2004 range. The
    // closing HasEntityFlag(Release2007) block fills the same four through qrv from stringContext,
    // in the same order.
    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2004, context)) {
      // With IsLayerExcluded true, the first text field is seeded from a StringResources entry
      // before ReadTextValue receives it by ref.
      if (FeatureFlags.IsLayerExcluded())
        file.VerticalData.dje_zZXY25G2NHN6NUBA_ejd = StringResources.GetString(922907891);
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_zZXY25G2NHN6NUBA_ejd, 0, context);
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_zP662LYZC56VZSCA_ejd, 0, context);
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_zEWHCPBEF3SAZWFZ_ejd, 0, context);
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_z6M4ZWWA5X6VAF2Q_ejd, 0, context);
    }
    // CanWriteStyles adds one more ReadTextValue on the same field as the first read of the block
    // above, with no version check. When both conditions hold, that field is passed to
    // ReadTextValue twice in a row.
    if (FeatureFlags.CanWriteStyles())
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_zZXY25G2NHN6NUBA_ejd, 0, context);
    if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
      // IsLayerExcluded presets the first of the two uint fields to 24 before ReadUIntValue
      // receives it by ref.
      if (FeatureFlags.IsLayerExcluded())
        file.VerticalData.dje_z63XH9D78BWL4TZQ_ejd = 24U;
      ServiceResolver.ReadUIntValue(context, ref file.VerticalData.dje_z63XH9D78BWL4TZQ_ejd, 0);
      ServiceResolver.ReadUIntValue(context, ref file.VerticalData.dje_zPJHHEKX9DB5SWV2_ejd, 0);
    }
    // This ushort and the qsm read below exist only in narrow ranges, Release13 to Release14 and
    // Release13 to Release2000. Files outside those ranges go straight from the uint pair to the
    // char codes.
    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z7425EAX8AHGJCPZ_ejd, 0);
    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context))
      ServiceResolver.qsm(context, 5, file, owner, ref file.VerticalData.dje_zE2DTD8Y2SW37QD333YYQZ_ejd, 0);
    if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
      // Two char codes are read for Release13 and later. The IsBetween(Release13, Release14) read
      // that follows slots a third one between these and the run of seven, so in that range the
      // run starts one value later.
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zUMVGHKFH2LHWBWA_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zPX9SV4RH7AEVQVZ_ejd, 70);
    }
    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zDPAZD5J7JLUJHP2_ejd, 70);
    if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
      // Seven char codes, each with 70 as the last argument, are read in this order for Release13
      // and later.
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zCTEJF22GMNVW3GBNG42S5_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zPGRPSMKRGCSZ4NV6ZGN4R_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zS4A63RRGC67R83RZ2E9VS_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zA7E5PZV5NR28THEJ5XRMV_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zEAQ456RA8YDSPD8BZ9Q7V_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zXVVA3B5JS2LGZLH9LNUBW_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zPFSL4RWZDVQKKR9NVHA64_ejd, 70);
    }
    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zW4XNMRKNJRVDU3N29DMPR_ejd, 70);
    // From Release2004 a char code with 0 as its last argument comes before the four char codes
    // that are read in every version.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zSK6WX77L493SYE2_ejd, 0);
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zE2T6X8H779TLT2MRWS7AX_ejd, 70);
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zW786KMDCC3GHSUZ_ejd, 70);
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zFJH2H46NCVCHV9Q_ejd, 70);
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zYP8RL59ES95QV8J3BN8G4_ejd, 70);
    // In the Release13 to Release14 range, CanSkipEntity presets two char fields to '\x0001' and
    // one further field to 1. Only the two char fields are then passed to ReadCharCode in this
    // block.
    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context)) {
      if (FeatureFlags.CanSkipEntity()) {
        file.VerticalData.dje_z8YD6B77VSTLYJ6Q_ejd = '\x0001';
        file.VerticalData.dje_zRX54M6WY7J2PXRQ_ejd = '\x0001';
        file.VerticalData.dje_z24HHJ6LYA865CJCLL9CMR_ejd = 1;
      }
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_z8YD6B77VSTLYJ6Q_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zRX54M6WY7J2PXRQ_ejd, 70);
    }
    // Both char codes are read in every version. The single Release13 to Release14 char code after
    // them passes 0 instead of 70.
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_z9PTVY5JPA5EGJGWXTNQBZ_ejd, 70);
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zW5MPX3FNSTCGUL2ZUENG2_ejd, 70);
    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zCMFX963QYWV4JEZ7XWMDS_ejd, 0);
    // Three unconditional char codes, then another Release13 to Release14 extra, then two more
    // unconditional ones. The gated extras interleave with the fixed reads, so the order must be
    // kept exactly as written.
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_z7N82GMN3JUK5D9MKSSB6Q_ejd, 70);
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_z7MWRKX7KW79AVZLSU32F2_ejd, 70);
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zBUJ5ZTYULYYV42DVJFJ5S_ejd, 70);
    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zTETYKD9VB3ULBPA_ejd, 70);
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zSVBXKVDP8J4U3C66X7EMQ_ejd, 70);
    ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zV54JFFK6LB3WXL5WCTJU5_ejd, 70);
    // This ushort is read in every version and comes right before the IsAtMost(Release14) ushort.
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zDFVSUZH89FYB84PP4VSGSZQZF8QA_ejd, 70);
    // Present only where IsAtMost(Release142) passes. When it fails, the next ushort read takes this
    // position.
    if (ServiceResolver.IsAtMost(FormatVersion.Release14, context)) {
      // When CanSkipEntity is true the field is preset to 2, so it holds 2 going into the ref
      // read.
      if (FeatureFlags.CanSkipEntity())
        file.VerticalData.dje_zSADE6WEC6U6FUPNKEU8CA_ejd = 2;
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zSADE6WEC6U6FUPNKEU8CA_ejd, 70);
    }
    // For Release13 and later, CanSkipEntity presets this ushort to 3020 before its read.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
      if (FeatureFlags.CanSkipEntity())
        file.VerticalData.dje_z4ZD84BCSPSBK328XTAYYW_ejd = (ushort) 3020;
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z4ZD84BCSPSBK328XTAYYW_ejd, 70);
    }
    // Four ushorts read in every version. The IsAtMost(Release14) ushorts below alternate with the
    // next two unconditional ones.
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zZJCRNK3T399252Q_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z52P3Z37GUM5GSD2_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zUFZGBRPQR8UP7TZ_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zNF6MMWLWZA4EMZ2_ejd, 70);
    // Each of these IsAtMost(Release142) reads sits between unconditional ushort reads. Dropping one
    // moves every later ushort by one.
    if (ServiceResolver.IsAtMost(FormatVersion.Release14, context))
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z22RZAWSMEWBTW6Z_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zSAX98GXCCN97PVQ_ejd, 70);
    if (ServiceResolver.IsAtMost(FormatVersion.Release14, context))
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zR6CW3FJFWVPLNGA_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zFGTSTKNM83YEX4Z_ejd, 70);
    if (ServiceResolver.IsAtMost(FormatVersion.Release14, context))
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z3ZUGE3BSWCFBRJB53VTAZ_ejd, 70);
    // From Release2004, three uints come between the two ushort runs, each read by ReadUIntValue
    // with 0 as its last argument.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context)) {
      ServiceResolver.ReadUIntValue(context, ref file.VerticalData.dje_z6BW67AJPHMAV8CZ_ejd, 0);
      ServiceResolver.ReadUIntValue(context, ref file.VerticalData.dje_zVYYXUDHLHYF3BGA_ejd, 0);
      ServiceResolver.ReadUIntValue(context, ref file.VerticalData.dje_zEQSFAE8DU5QSBSA_ejd, 0);
    }
    // When IsVersionLegacy is true, three fields of the ushort run below are preset to 3, 70 and
    // 64 (0x40). They are the 13th, 14th and 16th fields of that run, and each still goes through
    // its own ReadUShortField by ref.
    if (FeatureFlags.IsVersionLegacy()) {
      file.VerticalData.dje_zX2F24TMHP6RRM557L3CB4_ejd = 3;
      file.VerticalData.dje_z9WW5QKU5W5ZSN637LJT9D_ejd = 70;
      file.VerticalData.dje_zUWNRQUEAJDL9CKEBJQ3CQ_ejd = 64 /*0x40*/;
    }
    // Nineteen ushorts are read in every version, all with 70 as the last argument.
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zAQX5BRLMSXZKYBQ_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z6E8XLHFYUPHSLTZ_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zAPH7SCTQ5CV3WSZ_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zS5LK95DQ5STMZ92_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z5MPFVPVPGHL5L6Z_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zYYX2MCHLBWAUMQ4QT4YVS_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zZ29RH7DGBY5PDEZ_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z8NVJE6F2MDW3D4A_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zM5VQWY7TCG9M6NCLT2ZQE_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zHA24K2VY6YDXJ8CHZ7YGC_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zH47G9WNM33EHZ3VU3JCY2_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z3YRMJKEMD7YWGRHSQDUGV_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zX2F24TMHP6RRM557L3CB4_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z9WW5QKU5W5ZSN637LJT9D_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zQ8DDFHCHW8D2SHZKBHR8V_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zUWNRQUEAJDL9CKEBJQ3CQ_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zDPPPVAXGHTV57JYQLH3HX_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zFRSARDBSTN7FWYZ_ejd, 70);
    ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zWRCA3GY9EPN4M23D7YKM5_ejd, 70);
    // Twenty-one doubles are read in every version, all passing 40 except the seventh, which
    // passes 50.
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zYKUR6WFUB36B89Z_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zSV5ACDUG9DZB4FGHZF95S_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z28RJV4JRDF8U8Q72DR3ZE_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zFFYXQTMC58JPLYCGVQDBD_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zGB9JX7E53JANSZZC6KQNE_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zBNCP5SUQJVZP7FWJGX394_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z6SE2SNC6WMEJRGZ_ejd, 50, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z6H5SYPN82QBZ6PQ_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z9CL6MJF4ZV3TZYNX33QBW_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z3GHMUPXA5MQU7NQ_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z8J5DPACHDSLFL8A_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zUDPV6MCFEVCXHRA_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zNXVJ9DTSBL2UBWA_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zUJKF4MWDQSMMAFQ_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z6PBM565Q38M9CNPDW2PT3_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z9YGTS5LJEFML2ASLWMJQF_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zGSVNQRT5C6G9G5MPLMGAQ_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z4EV44ZWDQC5GJYL5FCZG4_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zL6HNM5P5DXUZRNJDL36YD_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zGEFU6ECGYX9MEE7YATCTC_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zVTV6XZLJ8EBPJCFPAJ25R_ejd, 40, context);
    // IsBefore(Release20072) gates the inline copy of this text. The same field is taken from the
    // string area in the block at the end.
    if (ServiceResolver.IsBefore(FormatVersion.Release2007, context))
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_zX9M28PX6_ejd, 1, context);
    // Two Vector3 values are read in every version, before the Release2004 uint triple.
    ServiceResolver.ReadVector3(context, 40, ref file.VerticalData.dje_z49VZDS48HRDQ8CLDGCYTC_ejd);
    ServiceResolver.ReadVector3(context, 40, ref file.VerticalData.dje_zLQ8EDWH7P6GHQPZED6N6E_ejd);
    ServiceResolver.IsAtLeast(FormatVersion.Release13, context);
    // From Release2004, three more uints are read between the two Vector3 pairs.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context)) {
      ServiceResolver.ReadUIntValue(context, ref file.VerticalData.dje_zT44VL3YHYVTUWKZ_ejd, 0);
      ServiceResolver.ReadUIntValue(context, ref file.VerticalData.dje_zK48HLYTWUHLZCSZ_ejd, 0);
      ServiceResolver.ReadUIntValue(context, ref file.VerticalData.dje_zAN8VHCJ9NTB8RCZ_ejd, 0);
    }
    ServiceResolver.ReadVector3(context, 40, ref file.VerticalData.dje_zVMRJV2QACC2H6YZ_ejd);
    ServiceResolver.ReadVector3(context, 40, ref file.VerticalData.dje_zFBMPGAJJBFKN7ATVUSKH5_ejd);
    // qsh receives context twice and the current value of a field rather than a ref, with 62
    // (0x3E) as the last argument, so it cannot reassign that field.
    ServiceResolver.qsh(context, context, file.VerticalData.dje_zAZ84XT3GZDS3PWQ_ejd, 62 /*0x3E*/);
    // ResolveHandle is given the member ServiceResolver.qrk and a StringResources entry, and fills
    // its target field by ref. It takes context, while the qsk calls after it take handleContext.
    ServiceResolver.ResolveHandle(context, ServiceResolver.qrk, file, owner, ref file.VerticalData.dje_zYLRCE4RWXAANZY7LMRKU5_ejd, StringResources.GetString(922891492), 0);
    // Handle fields start here. Each qsk takes handleContext, 5 and the null owner, with trailing
    // arguments of 8, 7, 6, then 2 and 2.
    ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zASR7MWBF8FRUJNA_ejd, 8);
    ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zDHMHVTNWHXBHEWBWT3R2X_ejd, 7);
    ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_z2ZYH2VF2BZKXR2Q_ejd, 6);
    // HasEntityFlag(Release2007) adds one handle with trailing argument 0 between the one passing
    // 6 and the first one passing 2.
    if (FeatureFlags.HasEntityFlag(FormatVersion.Release2007, context))
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zL2VR29A73TVNH23STQ9N4_ejd, 0);
    ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zY5DBC7WULBGDSJ7F5S2VV_ejd, 2);
    ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zHWXHFF4PTD9SDLP2WHGSZ_ejd, 2);
    // From Release2000 a single double precedes the Release13 block of points.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z7CTNHAAJBLZ9H5WKSQ6YW_ejd, 40, context);
    // For Release13 and later this reads three checked points, two qrs values, a double, three
    // more points and a handle. The unconditional sequence after the next block repeats this exact
    // shape on other fields.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zY4TLFAMXPG3MN8K7D55FD_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zP4GSP8CF2J4QYU2_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zGSSUB2257PSVZYZ_ejd, 10, context);
      ServiceResolver.qrs(ref file.VerticalData.dje_zNAVKSGF9SB3BUM2_ejd, context, 10);
      ServiceResolver.qrs(ref file.VerticalData.dje_zB5MLENSWLH6AAVQ_ejd, context, 10);
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zNE6L6JBLB2NTJLVQQAHHV_ejd, 40, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zTDHE86L7MEB3FL2_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zZYPBQVY3CNRMNS6WJPRVE_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zSGEDGAKMMJFVBHKVXQ37D_ejd, 10, context);
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zPXHMVZPMZTPAFXUF6LWHQ_ejd, 2);
    }
    // Under HasEntityFlag(Release2000) this reads a handle, a ushort, a qsm value and six checked
    // points, all points passing 10. The second such block has the same opening pattern but uses
    // qsk for its third read.
    if (FeatureFlags.HasEntityFlag(FormatVersion.Release2000, context)) {
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_z7SGBP8DR2XSSJMJTY3QLMKHD2DDQ_ejd, 2);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zBKFFEXLMMCVT7QFG9QEG82DXV7KA_ejd, 70);
      ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_z59NC72HV83FCEEREVF5EE_ejd, 0);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zKZACD6LHDMGH996D5S684_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_z36MMJBVRE7QGUQ646C7RV5NBHG4Q_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zL2BUKQBMK6ZV6L5C5SNXV_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zDWZGNUCLUC49LNWY8V6UPTV2GNXQ_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_z2SD8XSMH35XLXHTNMGF6FZMH2PGA_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zRQQ8MWTUSF6HE9J56362C_ejd, 10, context);
    }
    // This run matches the Release13 block above kind for kind, but it is read in every version.
    ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zHMUQM2CNQ3TCDGA_ejd, 10, context);
    ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_z6NJZKJ5JRCBDRD2_ejd, 10, context);
    ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zJXJT4M8LHDUX6TZ_ejd, 10, context);
    ServiceResolver.qrs(ref file.VerticalData.dje_zN7UCCZCJYYJY6N2_ejd, context, 10);
    ServiceResolver.qrs(ref file.VerticalData.dje_zKQ27TQBX32XV4AQ_ejd, context, 10);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zY97K7URR_ejd, 40, context);
    ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_z6JETBYNLVK2XYNA_ejd, 10, context);
    ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_z24KD6UF3K39BLAQ_ejd, 10, context);
    ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zGKQATFJ99FNWW7Z_ejd, 10, context);
    ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zUBZJQ3RBNHCMFK2_ejd, 2);
    // This is the second HasEntityFlag(Release2000) block. Where IsBefore(Release2007) also
    // passes, it ends with two inline text values, and the closing string block reads these again
    // as its sixth and seventh qrv.
    if (FeatureFlags.HasEntityFlag(FormatVersion.Release2000, context)) {
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zLNX6V4TG9JYNE6N35ZVJF_ejd, 2);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zNUWD5W68GH2B45WK94GKU75X2UWA_ejd, 70);
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zBFHG46U3QSQFQUZ_ejd, 2);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_z4TM4PSZ6AG7UU7TVXAZ94_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zAAEF9Y7TMQ48PX4HNMHTQDJS4F8A_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zSPX6JQMFZR26B2HQ52EB5_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_zM4657P9CLS4NH7DAP5GJA_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_z8Q3QUAT4SQ6UDYA7ZKW6F_ejd, 10, context);
      ServiceResolver.ReadPoint3DChecked(ref file.VerticalData.dje_z687P56R3CTE9FDVH5PKDR_ejd, 10, context);
      if (ServiceResolver.IsBefore(FormatVersion.Release2007, context)) {
        ServiceResolver.ReadTextValue(ref file.VerticalData.dje_zFPU6YL5SWYVKBK2_ejd, 1, context);
        ServiceResolver.ReadTextValue(ref file.VerticalData.dje_z4AH9JUHSZ65WYFLZRCH74_ejd, 1, context);
      }
    }
    // In the Release13 to Release14 range, this long mixed run fills fields that the Release2000
    // blocks below fill again with other readers. Its first six char codes reappear there, and
    // several of its qru targets are read by ReadUShortField there.
    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context)) {
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zLRPJW5LKY4RZQPZ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zB68GHD2Y2EVUSRA_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zUHUHKJELUN4GQQZ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zMH4T7RNGD6DDZZZ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_z3VWGX32253QHSSQ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zK6NDJKMFNLQT3NZ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_z4LEVKJF3U7U4D2Q_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zQBZRUPK5NCPW6PQ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zEV2QDWXQSH8SMWQ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zQANV8Z9JU7NPNSA_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zEBLTERRHPVQLW22_ejd, 70);
      // qru gets the same StringResources entry in all nine of its calls in this block and fills
      // its field by ref.
      ServiceResolver.qru(context, StringResources.GetString(922894083), ref file.VerticalData.dje_z62XATMHHSQMS5VZ_ejd, 70);
      ServiceResolver.qru(context, StringResources.GetString(922894083), ref file.VerticalData.dje_zDDYD2GRAXBZ54XA_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zM2FA9XLF2PZK4V2_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_z3XP8RVRG5KAWVFZ_ejd, 70);
      ServiceResolver.qru(context, StringResources.GetString(922894083), ref file.VerticalData.dje_zQ6MMTL2DG96F9NA_ejd, 70);
      ServiceResolver.qru(context, StringResources.GetString(922894083), ref file.VerticalData.dje_z75A3M4QYZMVEK2Q_ejd, 70);
      ServiceResolver.qru(context, StringResources.GetString(922894083), ref file.VerticalData.dje_zEEKWF8ESLDAPWYZ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zQYH2TT36FWLPUE2_ejd, 70);
      ServiceResolver.qru(context, StringResources.GetString(922894083), ref file.VerticalData.dje_z3R9QEG6KQW4TYPA_ejd, 70);
      ServiceResolver.qru(context, StringResources.GetString(922894083), ref file.VerticalData.dje_zHWS6X2P8LC98MBY7VZMG3_ejd, 70);
      ServiceResolver.qru(context, StringResources.GetString(922894083), ref file.VerticalData.dje_zTAGWK5WF5V7KVQYF55CH2_ejd, 70);
      ServiceResolver.qru(context, StringResources.GetString(922894083), ref file.VerticalData.dje_zCSS35X53NDK2PL2_ejd, 70);
      // Six ushorts are followed by a handle that takes context rather than handleContext. The
      // same handle field is read again through handleContext in the Release2000 handle block.
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zD42XKEJY2S7VA2Q_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zYWEH84VWCWRQR73M2CJJ5_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zUCAQQMY6PJQ27KQ_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zMG6L5MYTB4AQEE2_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zMS9ZYE8NU3J56VA_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z96Z6R9GNRXWHEBTB4XCZW_ejd, 70);
      ServiceResolver.qsk(context, 5, file, owner, ref file.VerticalData.dje_zZF7G5H9CFTRU63U952RP5_ejd, 7);
    }
    // Nine doubles are read in every version, all with 40.
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zKC63QPS4JUB8N46NPTPP2_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z66NBLF8MAJH5JCQ_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z3V86EUE544G8QNA_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zW4YN7BGJSNCJPWA_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zSTXD5YAZHRNCF5Z_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zMQU8ZJZUQESPSL2_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zNRKPFSEXWX38AT2_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z2T4CDGU9MH78XD2_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zT6LW6G8PZW939NQ_ejd, 40, context);
    // From Release2007 this reads two doubles, a ushort and a qsh call that gets a field's value,
    // not a ref.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context)) {
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zFFYU2MWSKA69KPA_ejd, 40, context);
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zJDJSQZ3E2Y2UBBRZ63NNE_ejd, 40, context);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zVDVKBPT27VERHFKUY6YFR_ejd, 70);
      ServiceResolver.qsh(context, context, file.VerticalData.dje_zT6V36SQW2AVCJJHUR82M5_ejd, 70);
    }
    // From Release2000, the same six char fields that the Release13 to Release14 block filled come
    // first, then three ushorts. Two of those ushort targets were filled by qru in that block.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zLRPJW5LKY4RZQPZ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zB68GHD2Y2EVUSRA_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zUHUHKJELUN4GQQZ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zMH4T7RNGD6DDZZZ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_z3VWGX32253QHSSQ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zK6NDJKMFNLQT3NZ_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zCSS35X53NDK2PL2_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zDDYD2GRAXBZ54XA_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zLA3QGNEH5FDU39Q_ejd, 70);
    }
    // One Release2007 ushort sits between the Release2000 block and the eight unconditional
    // doubles.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zSQHA5GMRXWC8SYG5W67ES_ejd, 70);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zPW23SRZM6F9SY42_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zDBMR4BDA47PKTUA_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z8FEUDNY6WHGYKNA_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z77JUVZ4CLFZUE6Z_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z33GMJTHKMS88NYQ_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z7S2BLYQW8FXLUBA_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zDT3H43DWS6GKYZ2_ejd, 40, context);
    ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zCM4R55J44G3ENGA_ejd, 40, context);
    // HasEntityFlagPair(Release13, Release14) gates five inline text values. The first two are the
    // same fields as the inline pair in the second HasEntityFlag(Release2000) block and as the
    // sixth and seventh qrv in the closing string block.
    if (FeatureFlags.HasEntityFlagPair(FormatVersion.Release13, FormatVersion.Release14, context)) {
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_zFPU6YL5SWYVKBK2_ejd, 1, context);
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_z4AH9JUHSZ65WYFLZRCH74_ejd, 1, context);
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_z93XZRHBDN32ARBEXWTEVQ_ejd, 1, context);
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_z8RCPLNJL3KKK3HFJ5YJED_ejd, 1, context);
      ServiceResolver.ReadTextValue(ref file.VerticalData.dje_zW37ZP5Y6PN6ENEWAEQLED_ejd, 1, context);
    }
    // From Release2000 a double comes first. The five char codes here are the fields the Release13
    // to Release14 block read right after its first six, in the same order, and the ushort between
    // them was a qru target there.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_z8MJ7UFXDSEZ8DKSM7VYN4_ejd, 40, context);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_z4LEVKJF3U7U4D2Q_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z62XATMHHSQMS5VZ_ejd, 40);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zQBZRUPK5NCPW6PQ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zEV2QDWXQSH8SMWQ_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zQANV8Z9JU7NPNSA_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zEBLTERRHPVQLW22_ejd, 70);
    }
    // Three qsh calls run in every version, each given a field's value and 70.
    ServiceResolver.qsh(context, context, file.VerticalData.dje_zS53NV622VFD9ZSZ_ejd, 70);
    ServiceResolver.qsh(context, context, file.VerticalData.dje_zAUVQPCZ63MAY3L2_ejd, 70);
    ServiceResolver.qsh(context, context, file.VerticalData.dje_z53DE4QGS95N85RQ_ejd, 70);
    // From Release2000 this is a ushort run with char codes mixed in. Many targets here were also
    // filled by ReadUShortField, qru or ReadCharCode in the Release13 to Release14 block, so such
    // a field keeps the value from whichever of those reads runs last.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zXH2MY4JX44NUZZZ_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zUCAQQMY6PJQ27KQ_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zMG6L5MYTB4AQEE2_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zMS9ZYE8NU3J56VA_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z96Z6R9GNRXWHEBTB4XCZW_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zYWEH84VWCWRQR73M2CJJ5_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zXYGLK85ESE4LHDZ_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zVPK2MJ6TDQTQFRHL6EMAE_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zEPCLWXKSX6FPZ6Z_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zZDFPK6G9KHZG9GAEJ78MD_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z75A3M4QYZMVEK2Q_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zM2FA9XLF2PZK4V2_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_z3XP8RVRG5KAWVFZ_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zQ6MMTL2DG96F9NA_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z3R9QEG6KQW4TYPA_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zDF53W6ES43LLPKZ_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zNBC22MSJCVNVQ4RD9WL5F_ejd, 70);
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zQYH2TT36FWLPUE2_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zM7HR9ADXCWJP4EKV7PKVC_ejd, 70);
    }
    // Release2007 adds a char code, and Release2010 adds a char code and two doubles, in that
    // order, before the handle blocks.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zW88Z49EKE827X88EJRURV_ejd, 70);
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
      ServiceResolver.ReadCharCode(context, ref file.VerticalData.dje_zTQYLF2NYJLKMEPMCRDHS4GFUAF4Q_ejd, 70);
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zDNCBMLQZMZDV76RQXP2E2_ejd, 40, context);
      ServiceResolver.ReadRangedDouble(ref file.VerticalData.dje_zPCQEL274ZW9YWSZ_ejd, 40, context);
    }
    // From Release2000 five handles are read through handleContext. The first is the same field
    // that the Release13 to Release14 block read through context.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zZF7G5H9CFTRU63U952RP5_ejd, 7);
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zD2E3VKENSWDWDDGZEWBU5_ejd, 1);
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zSJEAYV7B6EFNRJ2_ejd, 1);
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zA8FYKGE47C87KPZ_ejd, 1);
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zTAP9Q7TT7ZSKFT2_ejd, 1);
    }
    // Release2007 adds three handles, each with trailing argument 6.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context)) {
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zPEJYU2VBY9UU7XKPU7U7V_ejd, 6);
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zB2BWXBDHSUJPYQMZZ7RXX_ejd, 6);
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_z7RCXJ5EP54TFB2Y9LFYS5_ejd, 6);
    }
    // Two shorts are read by ReadShortDirect from Release2000, and these are the only
    // ReadShortDirect calls in the method.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
      ServiceResolver.ReadShortDirect(ref file.VerticalData.dje_zLZTMSMHRHFNYJ4A_ejd, 70, context);
      ServiceResolver.ReadShortDirect(ref file.VerticalData.dje_zJB7SYJ9TLHDTNGA_ejd, 70, context);
    }
    // Nine handles are read in every version. All pass 3 except the eighth, which passes 5.
    ServiceResolver.qsk(handleContext, 3, file, owner, ref file.VerticalData.dje_z6J8BW6Z45CZNWEYWB2WUV_ejd, 0);
    ServiceResolver.qsk(handleContext, 3, file, owner, ref file.VerticalData.dje_z6MDH35EPWGBE3GZUHMVL5_ejd, 0);
    ServiceResolver.qsk(handleContext, 3, file, owner, ref file.VerticalData.dje_zJQP8V9G7FDDL5D9CEBN5F_ejd, 0);
    ServiceResolver.qsk(handleContext, 3, file, owner, ref file.VerticalData.dje_zFKG5BABBUFTVABZWV6PBR_ejd, 0);
    ServiceResolver.qsk(handleContext, 3, file, owner, ref file.VerticalData.dje_zALFUKEUQKWFWHPQHFQJT4_ejd, 0);
    ServiceResolver.qsk(handleContext, 3, file, owner, ref file.VerticalData.dje_zN2TJSZDZFA49JBB7V2HHV_ejd, 0);
    ServiceResolver.qsk(handleContext, 3, file, owner, ref file.VerticalData.dje_zD63XGUQM3YFCV7LP69DDD_ejd, 0);
    ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zR8CFEB2CLPB7KE2H37MVF_ejd, 0);
    ServiceResolver.qsk(handleContext, 3, file, owner, ref file.VerticalData.dje_zA2MY288N2M9JWZBMXZBAF9XYK5PA_ejd, 0);
    // This extra handle appears only from Release13 to Release2000. Like the other handle reads
    // gated to such narrow ranges, it passes context rather than handleContext.
    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context))
      ServiceResolver.qsk(context, 3, file, owner, ref file.VerticalData.dje_zJD7SHRU978WM2G8VHJ8BC_ejd, 0);
    // Three more handles are read in every version, each with 5 and 0.
    ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zXKB532WAKSUSVYY8NFRST2FBN7WJDYTZG2_ejd, 0);
    ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zCM64MB3EDZCT3R3DNQEXEKEKYH5K8JM79Z3RGMFQPRWT4QZ_ejd, 0);
    ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_zHMUBXN88KDLX82DGAEUHY55LYFQRMBR65A_ejd, 0);
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
      // Under Release2000, IsLayerExcluded presets the two ushorts to 1 and 70 before their ref
      // reads.
      if (FeatureFlags.IsLayerExcluded()) {
        file.VerticalData.dje_zUBEBZ5AAK4RKKH29RQQSD_ejd = 1;
        file.VerticalData.dje_zKFWHKYJZB2CKJ7LL9ZE9S_ejd = 70;
      }
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zUBEBZ5AAK4RKKH29RQQSD_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zKFWHKYJZB2CKJ7LL9ZE9S_ejd, 70);
      // Inline only where IsBefore(Release20072) passes. Both fields are read again from the string
      // area at the end.
      if (ServiceResolver.IsBefore(FormatVersion.Release2007, context)) {
        ServiceResolver.ReadTextValue(ref file.VerticalData.dje_z95VVPUY2HAKM7DZFN7TKSRKT9L9A_ejd, 1, context);
        ServiceResolver.ReadTextValue(ref file.VerticalData.dje_z7FTJAX6V8AHMQ7G55SMW5_ejd, 1, context);
      }
      // Three handles close the Release2000 block, read after the optional inline text pair.
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_z4SZZURHBHXYGPKZUH9WU92TN6RPA_ejd, 0);
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_z8EVVM3SLFNTSWC5J4RK48X9WRYC3WVRFZK2CJV3M_ejd, 0);
      ServiceResolver.qsk(handleContext, 5, file, owner, ref file.VerticalData.dje_z4TW5M9UTLBSHQQSXABYWM5NY4XH8YXHFWNH9LRZ975PMW92_ejd, 0);
    }
    // Each later release appends handles after the earlier ones: two from Release2004, one from
    // Release2007 and one from Release2013. A Release2013 file therefore reads all four in this
    // order.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context)) {
      ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_zH8D3MCRMBGPFM89XJWAF7LV4FTHQ_ejd, 0);
      ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_zJRMX75EQV7RX9DC8LLX3FZMQSH3Q_ejd, 0);
    }
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
      ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_z6CFSKV78JG9F3ZPB7N7R6MVGDSHGXJZW83PMBQT8_ejd, 0);
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context))
      ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_zYMWQD57TDJ5YNQZ_ejd, 0);
    // ReadUIntRaw fills a packed value, which the TraceEnabled branch splits into one number and
    // several flags.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
      ServiceResolver.ReadUIntRaw(context, ref file.VerticalData.dje_zXSM4J3HR_ejd, 0);
      // Only when TraceEnabled is set: the low five bits go to a short, and each tested mask
      // becomes a char of 1 or 0. The 512 and 1024 masks are inverted and give 1 when the bit is
      // clear. For example, 0x0A25 gives 5, then 1, 0, 0, 1, 1, 0, 0.
      if (FeatureFlags.TraceEnabled) {
        file.VerticalData.dje_zJVSXFAHUZLBA7NNPQUAU3_ejd = System.Convert.ToInt16((uint) file.VerticalData.dje_zXSM4J3HR_ejd & 31U);
        file.VerticalData.dje_zPSSQ98FBRG5UVGQ_ejd = System.Convert.ToChar(((int) file.VerticalData.dje_zXSM4J3HR_ejd & 96) != 0 ? 1 : 0);
        file.VerticalData.dje_zGBPKWTSBX948QV7M99SSZ_ejd = System.Convert.ToChar(((int) file.VerticalData.dje_zXSM4J3HR_ejd & 384) != 0 ? 1 : 0);
        file.VerticalData.dje_zYLDMQP9VHCG9XWG5C3ZGC_ejd = System.Convert.ToChar(((int) file.VerticalData.dje_zXSM4J3HR_ejd & 512) == 0 ? 1 : 0);
        file.VerticalData.dje_zDHRAT8KPX8YKVFQ_ejd = System.Convert.ToChar(((int) file.VerticalData.dje_zXSM4J3HR_ejd & 1024) == 0 ? 1 : 0);
        file.VerticalData.dje_zBYBDERQ9UUPLMZ5EF9CG2_ejd = System.Convert.ToChar(((int) file.VerticalData.dje_zXSM4J3HR_ejd & 2048) != 0 ? 1 : 0);
        file.VerticalData.dje_z5JHB2T9CDXDZJNPKL7TSZ_ejd = System.Convert.ToChar(((int) file.VerticalData.dje_zXSM4J3HR_ejd & 8192) != 0 ? 1 : 0);
        file.VerticalData.dje_zKSTEPVQHTWF58PSPS7RP2_ejd = System.Convert.ToChar(((int) file.VerticalData.dje_zXSM4J3HR_ejd & 16384) != 0 ? 1 : 0);
      }
      // The second ushort decides the layout that follows. A qsm value comes next only when it
      // equals 3, so it must be read before the test. A value of 2 skips the handle.
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zD3FLPTP8UMWL2WD9CTLVF_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_z3Z76TA7Q96TMVXDDDERSX_ejd, 70);
      if ((int) file.VerticalData.dje_z3Z76TA7Q96TMVXDDDERSX_ejd == 3)
        ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_z8PC2ML3ZGTF3682_ejd, 0);
      // For Release2000 files before Release2007, two inline text values are read with last
      // argument 2. The closing string block reads the same two fields with last argument 1.
      if (ServiceResolver.IsBefore(FormatVersion.Release2007, context)) {
        ServiceResolver.ReadTextValue(ref file.VerticalData.dje_zZLTUTSQKEGS9EGF7MQASVCNKAK9Q_ejd, 2, context);
        ServiceResolver.ReadTextValue(ref file.VerticalData.dje_zYPL2XPEMSAT6HN2ZFLN5C_ejd, 2, context);
      }
    }
    // From Release2004, ReadCharValue passes 280 for eight fields and 290 for the last, with two
    // ushorts after the sixth.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context)) {
      ServiceResolver.ReadCharValue(context, ref file.VerticalData.dje_zCD6EBLKC2LVNJ7LCQ22FZ_ejd, 280);
      ServiceResolver.ReadCharValue(context, ref file.VerticalData.dje_zYXF86B62B9G8ZL67UZ77E_ejd, 280);
      ServiceResolver.ReadCharValue(context, ref file.VerticalData.dje_zPD693VEGFCVG4Y65D8QVS_ejd, 280);
      ServiceResolver.ReadCharValue(context, ref file.VerticalData.dje_zW26KA7MLNZ8AHX4BFHZ7W_ejd, 280);
      ServiceResolver.ReadCharValue(context, ref file.VerticalData.dje_zM7ZRK3TTN7LQ4E57BN35D_ejd, 280);
      ServiceResolver.ReadCharValue(context, ref file.VerticalData.dje_z2S2GFW9XE23HPYQ_ejd, 280);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zVBNEAEW4QZ4BHWUT4J4QS_ejd, 70);
      ServiceResolver.ReadUShortField(context, ref file.VerticalData.dje_zQ8FJFE3ERGPGKUBN4UDXDME363VYX9R3K2_ejd, 70);
      ServiceResolver.ReadCharValue(context, ref file.VerticalData.dje_z7Q6357U3E5R4RGPG5K474_ejd, 280);
      ServiceResolver.ReadCharValue(context, ref file.VerticalData.dje_zSAXZ9RTAP9QUHWZX6RCQSZLR3FZDQPJEYZ_ejd, 290);
      // Inline copy only where IsBefore(Release20072) passes. The string-area block reads this field
      // last.
      if (ServiceResolver.IsBefore(FormatVersion.Release2007, context))
        ServiceResolver.ReadTextValue(ref file.VerticalData.dje_z9324QJ97LUYEUQX25BB7R_ejd, 1, context);
    }
    // Five qsm values are read in every version through handleContext.
    ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_zT9V8YW9RYATZXUL3F6SKXNNJQSSQ_ejd, 0);
    ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_zC3QFXCUEH7GUVD6YUTFXQ4N4VEBQ_ejd, 0);
    ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_zDPSGTQEH865J8SVYVWGQELFEA4DQ_ejd, 0);
    ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_zEZDMXSCEYFSMWRY2AP59SMWM7MVA_ejd, 0);
    ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_z6W3PCJ9X5427F33HUDWZKM7QREMEVNSJ93_ejd, 0);
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context)) {
      // When CanSkipEntity is true, many Release2007 fields are preset first.
      // unchecked((uint)-8000) wraps to 4294967296 − 8000 = 4294959296.
      if (FeatureFlags.CanSkipEntity()) {
        file.VerticalData.dje_z5VV32QKHBX4NUEZQJ68KF_ejd = 2.0;
        file.VerticalData.dje_zZPEPQ8SE7ZSMQ8PXSXTH5_ejd = 50.0;
        file.VerticalData.dje_zH786VZ9XCVGHL4Y9BSFDE_ejd = 50.0;
        file.VerticalData.dje_z67L34H4DC25RB32JYW5MS_ejd = 2.0;
        file.VerticalData.dje_z2ZBPN6BDUYEQ9W66ZX5RZ_ejd = 5.0;
        file.VerticalData.dje_z53WRQKQ3DS9QSAUZJL93E_ejd = 80.0;
        file.VerticalData.dje_zNKZ3H9ZRSHVV7959RVZKC_ejd = CodeTables.HalfPi;
        file.VerticalData.dje_z26795YDUYKQUCWRE8FNL2_ejd = CodeTables.HalfPi;
        file.VerticalData.dje_z9AAS6NU8GZWGMKKGJ8RCE_ejd = 7;
        file.VerticalData.dje_zMWH9Q29T25NELKTXH7VU3_ejd = '\x0001';
        file.VerticalData.dje_z5K68RMKC4E45UNCKWBQMV_ejd = 1.0;
        file.VerticalData.dje_zS2UC6XEPXAHJEF6Y639A4_ejd = 1.0;
        file.VerticalData.dje_zHZNF7WBG25JCJPLH7FBCE_ejd = unchecked((uint) -8000);
        file.VerticalData.dje_zGZJ7ZAD83J4FHLB7ZAR764XZXQYZ4N2NAW_ejd = '\x0001';
        file.VerticalData.dje_zTG5GQ8BZRU64YF9ZXBU96S49X8RMX4FJQ2_ejd = '\x0001';
        file.VerticalData.dje_zKT5YWFFVL8UX7XL4PCV8W_ejd = '\x0001';
        file.VerticalData.dje_zY86RBPWDK9GR742Q7HLDF_ejd = '\x0001';
        file.VerticalData.dje_zBKLGAF9DG8PCKU8NJUN5S_ejd = '\x0002';
        file.VerticalData.dje_zLP8CNNPW2R72S7ETEPY4STPSGWXA_ejd = '\x0001';
      }
      // From here, PrimitiveReader results are assigned straight into the fields, so each field
      // takes the returned value. The two rmb results next are cast to ushort, which keeps only
      // their low 16 bits if rmb returns a wider integer; 70000 would become 4464.
      file.VerticalData.dje_zDQN683XEHSTXYUKRU3D4SHGZZHCQ_ejd = PrimitiveReader.rmc(context);
      file.VerticalData.dje_z8KWDFRLNW6LAYF2_ejd = (ushort) PrimitiveReader.rmb(context);
      file.VerticalData.dje_zRJHH8XYWYS62VNZ_ejd = (ushort) PrimitiveReader.rmb(context);
      file.VerticalData.dje_zXMN739BMR65TUKQ_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_z5VV32QKHBX4NUEZQJ68KF_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_zZPEPQ8SE7ZSMQ8PXSXTH5_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_z67L34H4DC25RB32JYW5MS_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_zH786VZ9XCVGHL4Y9BSFDE_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_zGXU7LP9Z9HE338UZ2GJVZQF6RDYA_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_zKT5YWFFVL8UX7XL4PCV8W_ejd = PrimitiveReader.rll(context);
      file.VerticalData.dje_zY86RBPWDK9GR742Q7HLDF_ejd = PrimitiveReader.rll(context);
      file.VerticalData.dje_z2ZBPN6BDUYEQ9W66ZX5RZ_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_z53WRQKQ3DS9QSAUZJL93E_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_zNKZ3H9ZRSHVV7959RVZKC_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_z26795YDUYKQUCWRE8FNL2_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_zDEKNC9YGS8MFU5FVETPDA_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_z3BAWC2SRZ22CUVRNBPZWZ_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_z9AAS6NU8GZWGMKKGJ8RCE_ejd = PrimitiveReader.rma(context);
      file.VerticalData.dje_zMWH9Q29T25NELKTXH7VU3_ejd = PrimitiveReader.rll(context);
      file.VerticalData.dje_z5K68RMKC4E45UNCKWBQMV_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_zS2UC6XEPXAHJEF6Y639A4_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_zQB5JWXWNLNB6MUQ9GL3AC38PNBVQ_ejd = PrimitiveReader.rlv(context);
      file.VerticalData.dje_zHZNF7WBG25JCJPLH7FBCE_ejd = PrimitiveReader.rmb(context);
      file.VerticalData.dje_zGZJ7ZAD83J4FHLB7ZAR764XZXQYZ4N2NAW_ejd = PrimitiveReader.rll(context);
      file.VerticalData.dje_zTG5GQ8BZRU64YF9ZXBU96S49X8RMX4FJQ2_ejd = PrimitiveReader.rll(context);
      file.VerticalData.dje_zBKLGAF9DG8PCKU8NJUN5S_ejd = PrimitiveReader.rll(context);
      file.VerticalData.dje_z9X5GTXTZ2FA9GQ7BTAZTD_ejd = PrimitiveReader.rll(context);
      file.VerticalData.dje_zLP8CNNPW2R72S7ETEPY4STPSGWXA_ejd = PrimitiveReader.rmc(context);
      // Inside the Release2007 block, a qsh call and three qsm values come between the
      // PrimitiveReader runs. The block ends with one rll and one rlv.
      ServiceResolver.qsh(context, context, file.VerticalData.dje_zTYVKDXDJDDBVCB956G7FBCQC22JA_ejd, 0);
      ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_zVTM4XJ4A4FFWKSHLM2J55ZFANGHQ_ejd, 0);
      ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_z66A34ZMKMT3QGCL5HT8SBGVJ2MUQ_ejd, 0);
      ServiceResolver.qsm(handleContext, 5, file, owner, ref file.VerticalData.dje_zRFEKDAHUEJPKESQ_ejd, 0);
      file.VerticalData.dje_z988J7B2F9BZJ6WA_ejd = PrimitiveReader.rll(context);
      file.VerticalData.dje_zZL3V4CKV7GXVLK6VN26U7C3NRTFXJBDDPQ_ejd = PrimitiveReader.rlv(context);
    }
    // Four rma values close the fixed reads for Release13 and later, right before the string
    // block.
    if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
      file.VerticalData.dje_z6PZE2X25TCVC9VZ_ejd = PrimitiveReader.rma(context);
      file.VerticalData.dje_zF37L85AWS5984DZ_ejd = PrimitiveReader.rma(context);
      file.VerticalData.dje_zUNDE7WPJKJRFAGZ_ejd = PrimitiveReader.rma(context);
      file.VerticalData.dje_zKB9LZ66KSTB6XY2_ejd = PrimitiveReader.rma(context);
    }
    if (FeatureFlags.HasEntityFlag(FormatVersion.Release2007, context)) {
      // qry takes context by ref along with stringContext and returns savedContext. qse takes
      // savedContext back, with context and stringContext by ref, after the last qrv. The two
      // calls bracket every read in this block and must stay paired around them.
      WriteContext savedContext = ServiceResolver.qry(ref context, stringContext);
      // These are the same text fields that earlier blocks read inline with ReadTextValue, behind
      // IsBefore(Release20072) or the Release132 to Release142 checks. Here they are gated by
      // HasEntityFlag(Release20072), and each is read in this fixed order.
      ServiceResolver.qrv(context, ref file.VerticalData.dje_zZXY25G2NHN6NUBA_ejd, owner, stringContext, 0);
      ServiceResolver.qrv(context, ref file.VerticalData.dje_zP662LYZC56VZSCA_ejd, owner, stringContext, 0);
      ServiceResolver.qrv(context, ref file.VerticalData.dje_zEWHCPBEF3SAZWFZ_ejd, owner, stringContext, 0);
      ServiceResolver.qrv(context, ref file.VerticalData.dje_z6M4ZWWA5X6VAF2Q_ejd, owner, stringContext, 0);
      ServiceResolver.qrv(context, ref file.VerticalData.dje_zX9M28PX6_ejd, owner, stringContext, 1);
      ServiceResolver.qrv(context, ref file.VerticalData.dje_zFPU6YL5SWYVKBK2_ejd, owner, stringContext, 1);
      ServiceResolver.qrv(context, ref file.VerticalData.dje_z4AH9JUHSZ65WYFLZRCH74_ejd, owner, stringContext, 1);
      // Two Release2010 text fields sit between the seventh and eighth qrv, so in earlier releases
      // the eighth follows the seventh directly.
      if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
        ServiceResolver.qrv(context, ref file.VerticalData.dje_z9MJ3X8Q5SWBNBEEED8T7D_ejd, owner, stringContext, 70);
        ServiceResolver.qrv(context, ref file.VerticalData.dje_zWNDZG2FTMRTEPCZ_ejd, owner, stringContext, 70);
      }
      // The last five qrv reads cover the inline text fields of the Release2000 and Release2004
      // blocks, kept in the order those blocks read them.
      ServiceResolver.qrv(context, ref file.VerticalData.dje_z95VVPUY2HAKM7DZFN7TKSRKT9L9A_ejd, owner, stringContext, 1);
      ServiceResolver.qrv(context, ref file.VerticalData.dje_z7FTJAX6V8AHMQ7G55SMW5_ejd, owner, stringContext, 1);
      ServiceResolver.qrv(context, ref file.VerticalData.dje_zZLTUTSQKEGS9EGF7MQASVCNKAK9Q_ejd, owner, stringContext, 1);
      ServiceResolver.qrv(context, ref file.VerticalData.dje_zYPL2XPEMSAT6HN2ZFLN5C_ejd, owner, stringContext, 1);
      ServiceResolver.qrv(context, ref file.VerticalData.dje_z9324QJ97LUYEUQX25BB7R_ejd, owner, stringContext, 1);
      ServiceResolver.qse(ref context, ref stringContext, savedContext);
    }
  }
}
