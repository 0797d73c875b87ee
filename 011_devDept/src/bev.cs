/*
 * Three static passes in InstructionEmitter walk the same ChannelData fields under the same
 * checks: OptionOne, a mode value, a counter limit, and format-version brackets tested against
 * source. They differ only in where each field goes. The first pass hands fields by ref to
 * ServiceResolver.qsm, the second to Emitter.mna together with a resource string and a trailing
 * number, and the third to BlockEncoder writers. LoopbackService picks a free loopback port once,
 * when it is constructed. Its ReceiveAsync runs on a hand-built state machine whose step logic is
 * carried out by a resource-backed helper, and OpenUrl launches a URL with fallbacks for each OS.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Stateless holder for the three passes; each method reads and updates the ChannelData it is given
/// and keeps nothing between calls.
/// </summary>
sealed class InstructionEmitter {
    public InstructionEmitter() {
    }

    public static int EmitFirstPass(WriteContext source, WriteContext target, ChannelData channel, ObjectRecord document, FontFile font) {
        var result = 0;
        if (FlagSwitches.OptionOne) {
            ServiceResolver.ReadRecordArray(channel, 4, target, document, font);
            ServiceResolver.ReadRecordOptional(channel, 3, target, document, font);
        }

        // Mode 0 sends Primary here with code 4. Nonzero modes are handled only under OptionOne,
        // below, with code 5.
        if (channel.dje_z67BTYN95LH7Y782_ejd == 0) {
            ServiceResolver.qsm(target, 4, font, document, ref channel.Primary, 0);
        }

        if (FlagSwitches.OptionOne) {
            if (channel.dje_z67BTYN95LH7Y782_ejd != 0) {
                // Primary is used whenever it is non-null or the mode is 3. Otherwise mode 1 picks
                // font.VerticalData.dje_zT9V8YW9RYATZXUL3F6SKXNNJQSSQ_ejd and any other mode picks
                // dje_zC3QFXCUEH7GUVD6YUTFXQ4N4VEBQ_ejd. Example: mode 2 with Primary null takes
                // the else branch.
                if (channel.Primary != null || channel.dje_z67BTYN95LH7Y782_ejd == 3) {
                    ServiceResolver.qsm(target, 5, font, document, ref channel.Primary, 0);
                } else if (channel.dje_z67BTYN95LH7Y782_ejd == 1) {
                    ServiceResolver.qsm(target, 5, font, document, ref font.VerticalData.dje_zT9V8YW9RYATZXUL3F6SKXNNJQSSQ_ejd, 0);
                } else {
                    ServiceResolver.qsm(target, 5, font, document, ref font.VerticalData.dje_zC3QFXCUEH7GUVD6YUTFXQ4N4VEBQ_ejd, 0);
                }
            }
        } else {
            // The limit is strict. A counter of 100001 is reset to 0 and the method returns 64
            // before any further field is processed, while exactly 100000 passes on to the reads.
            if (FlagSwitches.EnableSecondFlags && channel.dje_z9VHXJLSPF4HL47B329VRZ_ejd > 100000u) {
                channel.dje_z9VHXJLSPF4HL47B329VRZ_ejd = 0u;
                return 64;
            }

            ServiceResolver.ReadRecordArray(channel, 4, target, document, font);
            ServiceResolver.ReadRecordOptional(channel, 3, target, document, font);
        }

        if (FlagSwitches.OptionOne) {
            // && binds tighter than ||, so this means mode 1, or mode 0 with Primary being the
            // very object held by document.Owner.VerticalData; the object casts force a reference
            // comparison. The mode is replaced only after it has steered the branches above, so
            // the new value matters for later calls.
            if (channel.dje_z67BTYN95LH7Y782_ejd == 1 || channel.dje_z67BTYN95LH7Y782_ejd == 0 && (object)channel.Primary == (object)document.Owner.VerticalData.dje_zT9V8YW9RYATZXUL3F6SKXNNJQSSQ_ejd) {
                channel.dje_z67BTYN95LH7Y782_ejd = PrimitiveReader.rlw(source);
            }
        }

        // Inside this bracket, the char flag decides whether the second field is written. When
        // EnableSecondFlags holds and source.vwm is Release2000, the flag is recomputed:
        // dje_zREU9672DZ69M5DLEDL4RR_ejd of 2 gives 1 and skips the write, while 3 gives 0 and
        // writes it. Otherwise the stored flag is used as is.
        if (ServiceResolver.qrm(FormatVersion.Release13, FormatVersion.Release14, source)) {
            ServiceResolver.qsm(target, 5, font, document, ref channel.dje_zVS6NAMR9_ejd, 0);
            if (FlagSwitches.EnableSecondFlags && source.vwm == FormatVersion.Release2000) {
                channel.dje_zFM3KX3W8TX245KUH666RQ_ejd = (char)(channel.dje_zREU9672DZ69M5DLEDL4RR_ejd < 3 ? 1 : 0);
            }

            if (channel.dje_zFM3KX3W8TX245KUH666RQ_ejd == 0) {
                ServiceResolver.qsm(target, 5, font, document, ref channel.dje_zVDHMYLX5XEGSUL2_ejd, 0);
            }
        }

        // Both fields are written only when dje_zZDCN8XJPXZF6NNQ_ejd is 0 as well as the version
        // check passing.
        if (ServiceResolver.qrm(FormatVersion.Release13, FormatVersion.Release2000, source) && channel.dje_zZDCN8XJPXZF6NNQ_ejd == 0) {
            ServiceResolver.qsm(target, 5, font, document, ref channel.dje_z3UCE6U8VZDSBCL2_ejd, 0);
            ServiceResolver.qsm(target, 5, font, document, ref channel.dje_zWQGQ37MXFEY9GSQ_ejd, 0);
        }

        if (ServiceResolver.qro(FormatVersion.Release2000, source)) {
            ServiceResolver.qsm(target, 5, font, document, ref channel.dje_zVS6NAMR9_ejd, 0);
            if (channel.dje_zREU9672DZ69M5DLEDL4RR_ejd == 3) {
                ServiceResolver.qsm(target, 5, font, document, ref channel.dje_zVDHMYLX5XEGSUL2_ejd, 0);
            }

            // Here the result of nav is discarded. The other two passes turn it into a char and
            // pass it on. A value of 29 skips the call.
            if (FlagSwitches.OptionOne && channel.dje_zZB99MLTF5FVWE92_ejd != 29) {
                ObjectFactory.nav(channel.dje_zZB99MLTF5FVWE92_ejd);
            }
        }

        // Each field has its own gate and is written only when that gate equals 3, so either, both
        // or neither may be written.
        if (ServiceResolver.qro(FormatVersion.Release2007, source)) {
            if (channel.dje_zVTR9Y3K8DALP4NQB4YVHE_ejd == 3) {
                ServiceResolver.qsm(target, 5, font, document, ref channel.dje_z5DE82R25H5YENLAVQ8T6Q_ejd, 0);
            }

            if (channel.dje_z6EG4V9WK6QZ23KQ_ejd == 3) {
                ServiceResolver.qsm(target, 5, font, document, ref channel.dje_zE5429NJA_ejd, 0);
            }
        }

        if (ServiceResolver.qro(FormatVersion.Release2000, source) && channel.dje_z8HMWPTYNT4BYNV2M4V38ZLF8R37A_ejd == 3) {
            ServiceResolver.qsm(target, 5, font, document, ref channel.dje_zPDXPMRZN48R4GGHBKHB5E_ejd, 0);
        }

        // Three independent pairs: each field is written only when its paired value is nonzero.
        if (ServiceResolver.qro(FormatVersion.Release2010, source)) {
            if (channel.dje_zKCYDXQDVL8B4PTWUA8ZFY73M9P2L2NYLQ2_ejd != 0) {
                ServiceResolver.qsm(target, 5, font, document, ref channel.dje_zLN8XFXN93PZCPT2KMNDBU4UF2B4Q_ejd, 0);
            }

            if (channel.dje_zZLMRW7KMETK39XNB99J7KCLQX6KTKTN7RS_ejd != 0) {
                ServiceResolver.qsm(target, 5, font, document, ref channel.dje_zZV6QDNDY4K6NRAABYTCVZ79A8ERMHLR98S_ejd, 0);
            }

            if (channel.dje_zCWUXJQBQV27SKY3RJCEB9ZMY6JB2UFTMZA_ejd != 0) {
                ServiceResolver.qsm(target, 5, font, document, ref channel.dje_zF9H9YB8ABMMM88K8QNQAANPBRJAQ_ejd, 0);
            }
        }

        return result;
    }

    /// <summary>
    /// Follows the same conditions and early exit as EmitFirstPass but writes through Emitter.mna
    /// with a resource string, a code of 4 or 5, and 330 for the mode-0 Primary or 0 otherwise.
    /// Without OptionOne, the records go through Emitter.mos and mot instead of the ServiceResolver
    /// reads.
    /// </summary>
    public static int EmitSecondPass(WriteContext source, WriteContext target, ChannelData channel, ObjectRecord document, FontFile font) {
        var result = 0;
        if (FlagSwitches.OptionOne) {
            ServiceResolver.ReadRecordArray(channel, 4, target, document, font);
            ServiceResolver.ReadRecordOptional(channel, 3, target, document, font);
        }

        if (channel.dje_z67BTYN95LH7Y782_ejd == 0) {
            Emitter.mna(target, channel.Primary, StringResources.GetString(922928119), 4, 330);
        }

        // Unlike the rest of this pass, the nonzero-mode branch still calls ServiceResolver.qsm,
        // matching the first pass.
        if (FlagSwitches.OptionOne) {
            if (channel.dje_z67BTYN95LH7Y782_ejd != 0) {
                if (channel.Primary != null || channel.dje_z67BTYN95LH7Y782_ejd == 3) {
                    ServiceResolver.qsm(target, 5, font, document, ref channel.Primary, 0);
                } else if (channel.dje_z67BTYN95LH7Y782_ejd == 1) {
                    ServiceResolver.qsm(target, 5, font, document, ref font.VerticalData.dje_zT9V8YW9RYATZXUL3F6SKXNNJQSSQ_ejd, 0);
                } else {
                    ServiceResolver.qsm(target, 5, font, document, ref font.VerticalData.dje_zC3QFXCUEH7GUVD6YUTFXQ4N4VEBQ_ejd, 0);
                }
            }
        } else {
            if (FlagSwitches.EnableSecondFlags && channel.dje_z9VHXJLSPF4HL47B329VRZ_ejd > 100000u) {
                channel.dje_z9VHXJLSPF4HL47B329VRZ_ejd = 0u;
                return 64;
            }

            Emitter.mos(target, channel, 4);
            Emitter.mot(target, channel, 3);
        }

        // This mme call runs on every call that gets past the counter check, before the mode may
        // be replaced from source. The first pass has no such step.
        Emitter.mme(StringResources.GetString(922928101), source);
        if (FlagSwitches.OptionOne) {
            if (channel.dje_z67BTYN95LH7Y782_ejd == 1 || channel.dje_z67BTYN95LH7Y782_ejd == 0 && (object)channel.Primary == (object)document.Owner.VerticalData.dje_zT9V8YW9RYATZXUL3F6SKXNNJQSSQ_ejd) {
                channel.dje_z67BTYN95LH7Y782_ejd = PrimitiveReader.rlw(source);
            }
        }

        if (ServiceResolver.qrm(FormatVersion.Release13, FormatVersion.Release14, source)) {
            Emitter.mna(target, channel.dje_zVS6NAMR9_ejd, StringResources.GetString(922928084), 5, 0);
            if (FlagSwitches.EnableSecondFlags && source.vwm == FormatVersion.Release2000) {
                channel.dje_zFM3KX3W8TX245KUH666RQ_ejd = (char)(channel.dje_zREU9672DZ69M5DLEDL4RR_ejd < 3 ? 1 : 0);
            }

            if (channel.dje_zFM3KX3W8TX245KUH666RQ_ejd == 0) {
                Emitter.mna(target, channel.dje_zVDHMYLX5XEGSUL2_ejd, StringResources.GetString(922928072), 5, 0);
            }
        }

        if (ServiceResolver.qrm(FormatVersion.Release13, FormatVersion.Release2000, source) && channel.dje_zZDCN8XJPXZF6NNQ_ejd == 0) {
            Emitter.mna(target, channel.dje_z3UCE6U8VZDSBCL2_ejd, StringResources.GetString(922928060), 5, 0);
            Emitter.mna(target, channel.dje_zWQGQ37MXFEY9GSQ_ejd, StringResources.GetString(922928042), 5, 0);
        }

        if (ServiceResolver.qro(FormatVersion.Release2000, source)) {
            Emitter.mna(target, channel.dje_zVS6NAMR9_ejd, StringResources.GetString(922928084), 5, 0);
            if (channel.dje_zREU9672DZ69M5DLEDL4RR_ejd == 3) {
                Emitter.mna(target, channel.dje_zVDHMYLX5XEGSUL2_ejd, StringResources.GetString(922928072), 5, 0);
            }

            // The code from nav is cast to char and passed to mmg with 370, after mmq has been
            // given a resource string, both on source.
            if (FlagSwitches.OptionOne && channel.dje_zZB99MLTF5FVWE92_ejd != 29) {
                int code = ObjectFactory.nav(channel.dje_zZB99MLTF5FVWE92_ejd);
                Emitter.mmq(source, StringResources.GetString(922928151));
                Emitter.mmg((char)code, source, 370);
            }
        }

        if (ServiceResolver.qro(FormatVersion.Release2007, source)) {
            if (channel.dje_zVTR9Y3K8DALP4NQB4YVHE_ejd == 3) {
                Emitter.mna(target, channel.dje_z5DE82R25H5YENLAVQ8T6Q_ejd, StringResources.GetString(923260752), 5, 0);
            }

            if (channel.dje_z6EG4V9WK6QZ23KQ_ejd == 3) {
                Emitter.mna(target, channel.dje_zE5429NJA_ejd, StringResources.GetString(922928024), 5, 0);
            }
        }

        if (ServiceResolver.qro(FormatVersion.Release2000, source) && channel.dje_z8HMWPTYNT4BYNV2M4V38ZLF8R37A_ejd == 3) {
            Emitter.mna(target, channel.dje_zPDXPMRZN48R4GGHBKHB5E_ejd, StringResources.GetString(922928011), 5, 0);
        }

        if (ServiceResolver.qro(FormatVersion.Release2010, source)) {
            if (channel.dje_zKCYDXQDVL8B4PTWUA8ZFY73M9P2L2NYLQ2_ejd != 0) {
                Emitter.mna(target, channel.dje_zLN8XFXN93PZCPT2KMNDBU4UF2B4Q_ejd, StringResources.GetString(922927995), 5, 0);
            }

            if (channel.dje_zZLMRW7KMETK39XNB99J7KCLQX6KTKTN7RS_ejd != 0) {
                Emitter.mna(target, channel.dje_zZV6QDNDY4K6NRAABYTCVZ79A8ERMHLR98S_ejd, StringResources.GetString(922927972), 5, 0);
            }

            if (channel.dje_zCWUXJQBQV27SKY3RJCEB9ZMY6JB2UFTMZA_ejd != 0) {
                Emitter.mna(target, channel.dje_zF9H9YB8ABMMM88K8QNQAANPBRJAQ_ejd, StringResources.GetString(922927949), 5, 0);
            }
        }

        return result;
    }

    /// <summary>
    /// Same sequence again, written through BlockEncoder. Its record helpers also take source, and
    /// the first three version brackets use CodeTables.IsWithinRange and IsAtOrAbove, where the
    /// other passes call qrm and qro.
    /// </summary>
    public static int EmitThirdPass(WriteContext source, WriteContext target, ChannelData channel, ObjectRecord document, FontFile font) {
        var result = 0;
        if (FlagSwitches.OptionOne) {
            BlockEncoder.ProcessTableEntries(source, channel, 4, target, document, font);
            BlockEncoder.EmitPointRange(source, channel, 3, target, document, font);
        }

        if (channel.dje_z67BTYN95LH7Y782_ejd == 0) {
            // Like the other records in this pass, this one is written to target.
            BlockEncoder.WriteRecordForward(target, channel.Primary, StringResources.GetString(922928119), 4, 330);
        }

        if (FlagSwitches.OptionOne) {
            if (channel.dje_z67BTYN95LH7Y782_ejd != 0) {
                if (channel.Primary != null || channel.dje_z67BTYN95LH7Y782_ejd == 3) {
                    // Nonzero modes use WriteRecord, not WriteRecordForward, with code 5 and 330.
                    // The Primary branch reuses the resource string of the mode-0 record, and the
                    // two VerticalData branches each have their own.
                    BlockEncoder.WriteRecord(target, channel.Primary, StringResources.GetString(922928119), 5, 330);
                } else if (channel.dje_z67BTYN95LH7Y782_ejd == 1) {
                    BlockEncoder.WriteRecord(target, font.VerticalData.dje_zT9V8YW9RYATZXUL3F6SKXNNJQSSQ_ejd, StringResources.GetString(922927926), 5, 330);
                } else {
                    BlockEncoder.WriteRecord(target, font.VerticalData.dje_zC3QFXCUEH7GUVD6YUTFXQ4N4VEBQ_ejd, StringResources.GetString(922927900), 5, 330);
                }
            }
        } else {
            if (FlagSwitches.EnableSecondFlags && channel.dje_z9VHXJLSPF4HL47B329VRZ_ejd > 100000u) {
                channel.dje_z9VHXJLSPF4HL47B329VRZ_ejd = 0u;
                return 64;
            }

            BlockEncoder.ProcessTableEntries(source, channel, 4, target, document, font);
            BlockEncoder.EmitPointRange(source, channel, 3, target, document, font);
        }

        if (FlagSwitches.OptionOne) {
            if (channel.dje_z67BTYN95LH7Y782_ejd == 1 || channel.dje_z67BTYN95LH7Y782_ejd == 0 && (object)channel.Primary == (object)document.Owner.VerticalData.dje_zT9V8YW9RYATZXUL3F6SKXNNJQSSQ_ejd) {
                // Instead of reading a new mode from source, this pass logs the current mode with
                // 67 and leaves the field unchanged.
                BlockEncoder.LogCharacter(source, channel.dje_z67BTYN95LH7Y782_ejd, StringResources.GetString(922928128), 67);
            }
        }

        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, source)) {
            BlockEncoder.WriteRecordForward(target, channel.dje_zVS6NAMR9_ejd, StringResources.GetString(922928084), 5, 0);
            if (FlagSwitches.EnableSecondFlags && source.vwm == FormatVersion.Release2000) {
                channel.dje_zFM3KX3W8TX245KUH666RQ_ejd = (char)(channel.dje_zREU9672DZ69M5DLEDL4RR_ejd < 3 ? 1 : 0);
            }

            if (channel.dje_zFM3KX3W8TX245KUH666RQ_ejd == 0) {
                BlockEncoder.WriteRecordForward(target, channel.dje_zVDHMYLX5XEGSUL2_ejd, StringResources.GetString(922928072), 5, 0);
            }
        }

        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release2000, source) && channel.dje_zZDCN8XJPXZF6NNQ_ejd == 0) {
            BlockEncoder.WriteRecordForward(target, channel.dje_z3UCE6U8VZDSBCL2_ejd, StringResources.GetString(922928060), 5, 0);
            BlockEncoder.WriteRecordForward(target, channel.dje_zWQGQ37MXFEY9GSQ_ejd, StringResources.GetString(922928042), 5, 0);
        }

        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, source)) {
            BlockEncoder.WriteRecordForward(target, channel.dje_zVS6NAMR9_ejd, StringResources.GetString(922928084), 5, 0);
            if (channel.dje_zREU9672DZ69M5DLEDL4RR_ejd == 3) {
                BlockEncoder.WriteRecordForward(target, channel.dje_zVDHMYLX5XEGSUL2_ejd, StringResources.GetString(922928072), 5, 0);
            }

            if (FlagSwitches.OptionOne && channel.dje_zZB99MLTF5FVWE92_ejd != 29) {
                int code = ObjectFactory.nav(channel.dje_zZB99MLTF5FVWE92_ejd);
                Emitter.mmq(source, StringResources.GetString(922928151));
                // Here the nav code is logged with 370 through LogCharWithLevel instead of mmg.
                BlockEncoder.LogCharWithLevel(source, (char)code, StringResources.GetString(922894083), 370);
            }
        }

        if (ServiceResolver.qro(FormatVersion.Release2007, source)) {
            if (channel.dje_zVTR9Y3K8DALP4NQB4YVHE_ejd == 3) {
                BlockEncoder.WriteRecordForward(target, channel.dje_z5DE82R25H5YENLAVQ8T6Q_ejd, StringResources.GetString(923260752), 5, 0);
            }

            if (channel.dje_z6EG4V9WK6QZ23KQ_ejd == 3) {
                BlockEncoder.WriteRecordForward(target, channel.dje_zE5429NJA_ejd, StringResources.GetString(922928024), 5, 0);
            }
        }

        if (ServiceResolver.qro(FormatVersion.Release2000, source) && channel.dje_z8HMWPTYNT4BYNV2M4V38ZLF8R37A_ejd == 3) {
            BlockEncoder.WriteRecordForward(target, channel.dje_zPDXPMRZN48R4GGHBKHB5E_ejd, StringResources.GetString(922928011), 5, 0);
        }

        if (ServiceResolver.qro(FormatVersion.Release2010, source)) {
            if (channel.dje_zKCYDXQDVL8B4PTWUA8ZFY73M9P2L2NYLQ2_ejd != 0) {
                BlockEncoder.WriteRecordForward(target, channel.dje_zLN8XFXN93PZCPT2KMNDBU4UF2B4Q_ejd, StringResources.GetString(922927995), 5, 0);
            }

            if (channel.dje_zZLMRW7KMETK39XNB99J7KCLQX6KTKTN7RS_ejd != 0) {
                BlockEncoder.WriteRecordForward(target, channel.dje_zZV6QDNDY4K6NRAABYTCVZ79A8ERMHLR98S_ejd, StringResources.GetString(922927972), 5, 0);
            }

            if (channel.dje_zCWUXJQBQV27SKY3RJCEB9ZMY6JB2UFTMZA_ejd != 0) {
                BlockEncoder.WriteRecordForward(target, channel.dje_zF9H9YB8ABMMM88K8QNQAANPBRJAQ_ejd, StringResources.GetString(922927949), 5, 0);
            }
        }

        return result;
    }
}

/// <summary>
/// This class finds an available loopback port and listens for an http request on it.
/// </summary>
sealed class LoopbackService {
    /// <summary>
    /// Set once in the constructor and not checked or renewed later.
    /// </summary>
    private readonly int port;
    public LoopbackService() {
        port = FindFreePort();
    }

    /// <summary>
    /// Binding to port 0 lets the OS assign a free loopback port, which is read from LocalEndpoint
    /// after Start. The finally block stops the listener on both paths. A SocketException is
    /// reported at Error level and then turned into an EyeshotException.
    /// </summary>
    private int FindFreePort() {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        try {
            listener.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        } catch (SocketException ex) {
            devDept.LicenseManager.SignalLicenseException(StringResources.GetString(922879436), TraceLevel.Error, ex, false);
            throw new devDept.Eyeshot.EyeshotException(StringResources.GetString(922904148));
        } finally {
            listener.Stop();
        }
    }

    [AsyncStateMachine(typeof(ReceiveStateMachine))]
    internal Task<string> ReceiveAsync(string url, string prefix) {
        var machine = new ReceiveStateMachine();
        machine.builder = AsyncTaskMethodBuilder<string>.Create();
        machine.owner = this;
        machine.url = url;
        machine.prefix = prefix;
        machine.state = -1;
        AsyncTaskMethodBuilder<string> builder = machine.builder;
        builder.Start<ReceiveStateMachine>(ref machine);
        return machine.builder.Task;
    }

    /// <summary>
    /// Shell execution is tried first. Any exception from it leads to a fallback for each OS: on
    /// Windows a substring of url is replaced and a helper process starts windowless with a
    /// prefixed argument, Linux and macOS each start a named program with the url, and any other OS
    /// throws EyeshotException. Exceptions from the fallbacks propagate.
    /// </summary>
    internal static void OpenUrl(string url) {
        try {
            Process.Start(new ProcessStartInfo() {FileName = url, UseShellExecute = true});
        } catch {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
                url = url.Replace(StringResources.GetString(923162143), StringResources.GetString(922879271));
                Process.Start(new ProcessStartInfo(StringResources.GetString(922879262), StringResources.GetString(922879252) + url) {CreateNoWindow = true});
            } else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
                Process.Start(StringResources.GetString(922879236), url);
            } else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) {
                Process.Start(StringResources.GetString(922879221), url);
            } else {
                throw new devDept.Eyeshot.EyeshotException(StringResources.GetString(922879210));
            }
        }
    }

    /// <summary>
    /// The fields hold the builder and step counter, the inputs, and values kept across awaits: the
    /// response, the listener, the pending context task, and one awaiter for each awaited result
    /// type.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct ReceiveStateMachine : IAsyncStateMachine {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int state;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public AsyncTaskMethodBuilder<string> builder;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string url;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LoopbackService owner;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string prefix;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string response;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HttpListener listener;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Task<HttpListenerContext> contextTask;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TaskAwaiter<Task> anyAwaiter;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TaskAwaiter<HttpListenerContext> contextAwaiter;
        /// <summary>
        /// The struct is boxed into args[0] and passed to anec along with the resource stream. The
        /// finally block copies the box back into this, so changes made by the callee to state,
        /// fields or awaiters survive even if it throws; without it, only the boxed copy would
        /// change.
        /// </summary>
        void IAsyncStateMachine.MoveNext() {
            var args = new object[1];
            args[0] = this;
            CacheSlots slots = ResourceHelper.dje_zCA775533HXNMQ3KT5Y8548LERCGH7RD8HK7BR8W2BDB3FCT2GEF38XYKN28A_ejd();
            Stream stream = ResourceHelper.GetResourceStream();
            try {
                slots.anec(stream, "%`6&ta2Z)-", args);
            } finally {
                this = (ReceiveStateMachine)args[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
            builder.SetStateMachine(stateMachine);
        }

        /// <summary>
        /// Registers the machine to resume when a Task-valued await completes.
        /// AwaitUnsafeOnCompleted does not flow ExecutionContext through the awaiter itself.
        /// </summary>
        private static void MoveNext(ref TaskAwaiter<Task> awaiter, ref ReceiveStateMachine machine) {
            machine.builder.AwaitUnsafeOnCompleted<TaskAwaiter<Task>, ReceiveStateMachine>(ref awaiter, ref machine);
        }

        /// <summary>
        /// Same registration for the await that yields an HttpListenerContext.
        /// </summary>
        private static void MoveNext(ref TaskAwaiter<HttpListenerContext> awaiter, ref ReceiveStateMachine machine) {
            machine.builder.AwaitUnsafeOnCompleted<TaskAwaiter<HttpListenerContext>, ReceiveStateMachine>(ref awaiter, ref machine);
        }
    }
}
