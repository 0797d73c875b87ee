/*
 * Decodes DWG data that has already been loaded into a WriteContext: the records in a sized
 * section, XOR-masked blocks, Adler-32 checksums, run-length and packed counts, and little
 * fixed-width integers taken from char or byte arrays. ReadRecords is the main path. It walks the
 * section one code at a time, uses CodeTables.ClassifyCode to pick a ResultValueKind, reads the
 * value and links each node to the one read before it. The helpers read from or advance the shared
 * position vwg, or read the buffer vwe up to the limit vwf. Each reader assumes the caller has set
 * the position to the first byte it should read.
 */
using System;
using System.Linq;

internal sealed partial class DwgReader
{
    /// <summary>
    /// Kinds that ReadRecords switches on after casting the result of CodeTables.ClassifyCode to
    /// int; any result outside 1 to 11 takes the same path as Invalid.
    /// </summary>
    private enum ResultValueKind
    {
        Invalid = 0,
        String = 1,
        Point3D = 2,
        Real = 3,
        Int16 = 4,
        Int32 = 5,
        Int8 = 6,
        Binary = 7,
        Handle = 8,
        ObjectId = 9,
        Bool = 10,
        Int64 = 11
    }

    /// <summary>
    /// Reads records until vwg reaches vwg + size, or until a bad code stops the scan, and returns
    /// the first node or null. Each node's Parent field points to the node read after it, so the
    /// list runs forward from head. table.Used receives the number of nodes kept; on every exit
    /// except the early size rejection, vwg is left at end.
    /// </summary>
    public static TreeNode4 ReadRecords(WriteContext context, ChunkTable table, uint size)
    {
        TreeNode4 node, tail = null;
        TreeNode4 head = null;
        ushort length;
        uint index;
        long end = context.vwg + size;
        long lastPosition;
        UInt32 count = 0;
        // When the handle has a nonzero index, the section size is checked against that record's
        // Sequence. A larger size clears table.Capacity and returns null before anything is read,
        // so vwg does not move.
        if (table.GetHandle() != null && table.GetHandle().dje_z6HAJYQHGQ8J8AC2_ejd != 0)
        {
            var record = table.GetHandle().dje_zBPYMKH6H_ejd.Records[(int)table.GetHandle().dje_z6HAJYQHGQ8J8AC2_ejd];
            if (size > record.Sequence)
            {
                table.Capacity = 0;
                return null;
            }
        }
        // lastPosition lets the loop notice a code read that did not advance vwg, which would
        // otherwise loop forever.
        lastPosition = context.vwg;
        while (context.vwg < end)
        {
            node = new TreeNode4();

            node.Parent = null;
            node.Level = (short)PrimitiveReader.rlr(context);
            // The code has just been read. If vwg did not move, or it has reached or passed end,
            // there is no room for a value, so the scan ends with no node added.
            if (context.vwg == lastPosition || context.vwg >= end)
            {
                context.vwg = end;
                break;
            }

            // Codes outside 0 to 1999 end the scan. The node is dropped, and nodes already linked
            // are kept.
            if (node.Level < 0 || node.Level >= 2000)
            {
                context.vwg = end;
                break;
            }

            // From here on, every branch that reads a value also copies it, cast, into each
            // numeric field of Details, so callers can read any field whatever the kind. For
            // example, Int32 70000 gives 4464 in the short fields (70000 - 65536).
            Int32 valueType = System.Convert.ToInt32(CodeTables.ClassifyCode(node.Level));
            switch (valueType)
            {
                case (int)ResultValueKind.String:
                    // Before Release2007 a string is a rlr length, one rll value stored
                    // separately, and then length bytes read by rmt. From Release2007 on, a string
                    // is a length counted in rlr units that are read one by one as chars.
                    if (ServiceResolver.IsBefore(FormatVersion.Release2007, context))
                    {
                        length = PrimitiveReader.rlr(context);
                        node.Details.dje_z3ATBC6UD_ejd.dje_z9TNPURPVUR7EZT8JDZFWZ_ejd = PrimitiveReader.rll(context);

                        // The bytes are read only if all of them fit before end and the length is
                        // not negative as a short. Otherwise the node keeps empty fields and vwg
                        // stays just past the stored rll value.
                        if (context.vwg + length <= end && (short)length >= 0)
                        {
                            node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)length;

                            node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd = PrimitiveReader.rmt((uint)length, context);

                            node.Details.dje_zFZ4J2CSJ_ejd[0] = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                            node.Details.dje_z5XGDPGG8_ejd = (char)(byte)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                            node.Details.dje_zP2MEXMEG_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                            node.Details.dje_zCBM6CR79_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                            node.Details.dje_zQ5596HPY_ejd = (ulong)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                            node.Details.dje_zNQMGLY3J_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                            node.Details.dje_zQKBD38Z8_ejd[0] = (char)(byte)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                            node.Details.dje_zTFJLEW3M_ejd.dje_zKC4XLSR9_ejd = (char)(byte)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        }
                    }
                    else
                    {
                        length = PrimitiveReader.rlr(context);

                        // The bounds check doubles length because the Int16 case checks two bytes
                        // before each rlr call. A zero, negative or overflowing length stores 0 as
                        // the length and reads no chars.
                        if ((short)length > 0 && ((context.vwg + length * 2) <= end))
                        {
                            // One extra slot is allocated. It stays '\0' and is removed, with any
                            // embedded zero chars, by the filter below.
                            node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_z8HGMNNZC5KM92V2_ejd = new char[length + 1];

                            node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)length;
                            for (index = 0; index < length; index++)
                            {
                                node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_z8HGMNNZC5KM92V2_ejd[(int)index] = (char)PrimitiveReader.rlr(context);
                            }

                            // The filter shortens the array, but the stored length still holds the
                            // count read. For example, a length of 3 with chars 'A', 'B', '\0'
                            // leaves a two-char array and a length of 3.
                            node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_z8HGMNNZC5KM92V2_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_z8HGMNNZC5KM92V2_ejd.Where(c => c != '\x0').ToArray();
                            node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_z8HGMNNZC5KM92V2_ejd;
                        }
                        else
                        {
                            node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = 0;
                        }

                        // The string length, or 0, is what gets fanned out to the numeric fields
                        // here, not the text itself.
                        node.Details.dje_zFZ4J2CSJ_ejd[0] = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_z5XGDPGG8_ejd = (char)(byte)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zP2MEXMEG_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zCBM6CR79_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zQ5596HPY_ejd = (ulong)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zNQMGLY3J_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zQKBD38Z8_ejd[0] = (char)(byte)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zTFJLEW3M_ejd.dje_zKC4XLSR9_ejd = (char)(byte)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                    }
                    break;
                case (int)ResultValueKind.Real:
                    // Each fixed-size case reads only when its whole width fits before end. If it
                    // doesn't fit, the node is still appended with default fields, and the next
                    // code is read from the unconsumed bytes.
                    if (context.vwg + 8 <= end)
                    {
                        node.Details.dje_zNQMGLY3J_ejd = PrimitiveReader.rlx(context);
                        node.Details.dje_zFZ4J2CSJ_ejd[0] = node.Details.dje_zNQMGLY3J_ejd;
                        node.Details.dje_z5XGDPGG8_ejd = (char)(byte)node.Details.dje_zNQMGLY3J_ejd;
                        node.Details.dje_zP2MEXMEG_ejd = (short)node.Details.dje_zNQMGLY3J_ejd;
                        node.Details.dje_zCBM6CR79_ejd = (int)node.Details.dje_zNQMGLY3J_ejd;
                        node.Details.dje_zQ5596HPY_ejd = (ulong)node.Details.dje_zNQMGLY3J_ejd;
                        node.Details.dje_zQKBD38Z8_ejd[0] = (char)(byte)node.Details.dje_zNQMGLY3J_ejd;
                        node.Details.dje_zTFJLEW3M_ejd.dje_zKC4XLSR9_ejd = (char)(byte)node.Details.dje_zNQMGLY3J_ejd;
                        node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)node.Details.dje_zNQMGLY3J_ejd;
                    }

                    break;
                case (int)ResultValueKind.Int8:
                // Int8 and Bool share one path: a single rll read, checked against one byte.
                case (int)ResultValueKind.Bool:

                    if (context.vwg + 1 <= end)
                    {
                        node.Details.dje_z5XGDPGG8_ejd = PrimitiveReader.rll(context);
                        node.Details.dje_zFZ4J2CSJ_ejd[0] = node.Details.dje_z5XGDPGG8_ejd;
                        node.Details.dje_zP2MEXMEG_ejd = (short)node.Details.dje_z5XGDPGG8_ejd;
                        node.Details.dje_zCBM6CR79_ejd = node.Details.dje_z5XGDPGG8_ejd;
                        node.Details.dje_zQ5596HPY_ejd = node.Details.dje_z5XGDPGG8_ejd;
                        node.Details.dje_zNQMGLY3J_ejd = node.Details.dje_z5XGDPGG8_ejd;
                        node.Details.dje_zQKBD38Z8_ejd[0] = (char)(byte)node.Details.dje_z5XGDPGG8_ejd;
                        node.Details.dje_zTFJLEW3M_ejd.dje_zKC4XLSR9_ejd = (char)(byte)node.Details.dje_z5XGDPGG8_ejd;
                        node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)node.Details.dje_z5XGDPGG8_ejd;
                    }

                    break;
                case (int)ResultValueKind.Int16:
                    if (context.vwg + 2 <= end)
                    {
                        // As an example of the fan-out, 0x1234 becomes char 0x34 in the char
                        // fields, because the cast goes through byte.
                        node.Details.dje_zP2MEXMEG_ejd = (short)PrimitiveReader.rlr(context);
                        node.Details.dje_zFZ4J2CSJ_ejd[0] = node.Details.dje_zP2MEXMEG_ejd;
                        node.Details.dje_z5XGDPGG8_ejd = (char)(byte)node.Details.dje_zP2MEXMEG_ejd;
                        node.Details.dje_zCBM6CR79_ejd = node.Details.dje_zP2MEXMEG_ejd;
                        node.Details.dje_zQ5596HPY_ejd = (ulong)node.Details.dje_zP2MEXMEG_ejd;
                        node.Details.dje_zNQMGLY3J_ejd = node.Details.dje_zP2MEXMEG_ejd;
                        node.Details.dje_zQKBD38Z8_ejd[0] = (char)(byte)node.Details.dje_zP2MEXMEG_ejd;
                        node.Details.dje_zTFJLEW3M_ejd.dje_zKC4XLSR9_ejd = (char)(byte)node.Details.dje_zP2MEXMEG_ejd;
                        node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = node.Details.dje_zP2MEXMEG_ejd;
                    }

                    break;
                case (int)ResultValueKind.Int32:
                    if (context.vwg + 4 <= end)
                    {
                        node.Details.dje_zCBM6CR79_ejd = (int)PrimitiveReader.rlo(context);
                        node.Details.dje_zFZ4J2CSJ_ejd[0] = node.Details.dje_zCBM6CR79_ejd;
                        node.Details.dje_z5XGDPGG8_ejd = (char)(byte)node.Details.dje_zCBM6CR79_ejd;
                        node.Details.dje_zP2MEXMEG_ejd = (short)node.Details.dje_zCBM6CR79_ejd;
                        node.Details.dje_zQ5596HPY_ejd = (ulong)node.Details.dje_zCBM6CR79_ejd;
                        node.Details.dje_zNQMGLY3J_ejd = node.Details.dje_zCBM6CR79_ejd;
                        node.Details.dje_zQKBD38Z8_ejd[0] = (char)(byte)node.Details.dje_zCBM6CR79_ejd;
                        node.Details.dje_zTFJLEW3M_ejd.dje_zKC4XLSR9_ejd = (char)(byte)node.Details.dje_zCBM6CR79_ejd;
                        node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)node.Details.dje_zCBM6CR79_ejd;
                    }

                    break;
                case (int)ResultValueKind.Int64:
                    if (context.vwg + 8 <= end)
                    {
                        node.Details.dje_zQ5596HPY_ejd = PrimitiveReader.rmu(context);
                        node.Details.dje_zFZ4J2CSJ_ejd[0] = node.Details.dje_zQ5596HPY_ejd;
                        node.Details.dje_z5XGDPGG8_ejd = (char)(byte)node.Details.dje_zQ5596HPY_ejd;
                        node.Details.dje_zP2MEXMEG_ejd = (short)node.Details.dje_zQ5596HPY_ejd;
                        node.Details.dje_zCBM6CR79_ejd = (int)node.Details.dje_zQ5596HPY_ejd;
                        node.Details.dje_zNQMGLY3J_ejd = node.Details.dje_zQ5596HPY_ejd;
                        node.Details.dje_zQKBD38Z8_ejd[0] = (char)(byte)node.Details.dje_zQ5596HPY_ejd;
                        node.Details.dje_zTFJLEW3M_ejd.dje_zKC4XLSR9_ejd = (char)(byte)node.Details.dje_zQ5596HPY_ejd;
                        node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)node.Details.dje_zQ5596HPY_ejd;
                    }

                    break;
                case (int)ResultValueKind.Point3D:
                    // A point is three rlx values, 24 bytes in all. The first coordinate is the
                    // value fanned out to the scalar fields.
                    if (context.vwg + 24 <= end)
                    {
                        node.Details.dje_zFZ4J2CSJ_ejd[0] = PrimitiveReader.rlx(context);
                        node.Details.dje_zFZ4J2CSJ_ejd[1] = PrimitiveReader.rlx(context);
                        node.Details.dje_zFZ4J2CSJ_ejd[2] = PrimitiveReader.rlx(context);
                        node.Details.dje_z5XGDPGG8_ejd = (char)(byte)node.Details.dje_zFZ4J2CSJ_ejd[0];
                        node.Details.dje_zP2MEXMEG_ejd = (short)node.Details.dje_zFZ4J2CSJ_ejd[0];
                        node.Details.dje_zCBM6CR79_ejd = (int)node.Details.dje_zFZ4J2CSJ_ejd[0];
                        node.Details.dje_zQ5596HPY_ejd = (ulong)node.Details.dje_zFZ4J2CSJ_ejd[0];
                        node.Details.dje_zNQMGLY3J_ejd = node.Details.dje_zFZ4J2CSJ_ejd[0];
                        node.Details.dje_zQKBD38Z8_ejd[0] = (char)(byte)node.Details.dje_zFZ4J2CSJ_ejd[0];
                        node.Details.dje_zTFJLEW3M_ejd.dje_zKC4XLSR9_ejd = (char)(byte)node.Details.dje_zFZ4J2CSJ_ejd[0];
                        node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)node.Details.dje_zFZ4J2CSJ_ejd[0];
                    }

                    break;
                case (int)ResultValueKind.Binary:
                    // The byte count comes from a single rll, cast to short. If the count runs
                    // past end, it is set to 0 and the bytes are left unread.
                    node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)PrimitiveReader.rll(context);
                    if (context.vwg + node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd > end)
                    {
                        node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = 0;
                    }
                    else
                    {
                        node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd = PrimitiveReader.rmt((uint)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd, context);

                        node.Details.dje_zFZ4J2CSJ_ejd[0] = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_z5XGDPGG8_ejd = (char)(byte)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zP2MEXMEG_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zCBM6CR79_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zQ5596HPY_ejd = (ulong)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zNQMGLY3J_ejd = node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zQKBD38Z8_ejd[0] = (char)(byte)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                        node.Details.dje_zTFJLEW3M_ejd.dje_zKC4XLSR9_ejd = (char)(byte)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd;
                    }

                    break;
                case (int)ResultValueKind.Handle:
                case (int)ResultValueKind.ObjectId:
                    // The rng value goes into dje_z7SFLFQSBBKC379Z_ejd. The other fields are then
                    // filled from dje_zQKBD38Z8_ejd[0], not from the value just read.
                    if (context.vwg + 8 <= end)
                    {
                        node.Details.dje_z7SFLFQSBBKC379Z_ejd = PrimitiveReader.rng(context);
                        node.Details.dje_zFZ4J2CSJ_ejd[0] = node.Details.dje_zQKBD38Z8_ejd[0];
                        node.Details.dje_z5XGDPGG8_ejd = (char)(byte)node.Details.dje_zQKBD38Z8_ejd[0];
                        node.Details.dje_zP2MEXMEG_ejd = (short)node.Details.dje_zQKBD38Z8_ejd[0];
                        node.Details.dje_zCBM6CR79_ejd = node.Details.dje_zQKBD38Z8_ejd[0];
                        node.Details.dje_zQ5596HPY_ejd = node.Details.dje_zQKBD38Z8_ejd[0];
                        node.Details.dje_zNQMGLY3J_ejd = node.Details.dje_zQKBD38Z8_ejd[0];
                        node.Details.dje_zTFJLEW3M_ejd.dje_zKC4XLSR9_ejd = (char)(byte)node.Details.dje_zQKBD38Z8_ejd[0];
                        node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)node.Details.dje_zQKBD38Z8_ejd[0];
                    }

                    break;
                case (int)ResultValueKind.Invalid:
                default:
                    // An unknown kind releases only the current node. The list built so far is cut
                    // off after tail and returned, and count does not include this node.
                    ReleaseChain(node);
                    if (tail != null)
                    {
                        tail.Parent = null;
                    }

                    context.vwg = end;
                    table.Used = count;
                    return head;
            }

            // Appending at tail keeps the nodes in file order. The first node becomes both head
            // and tail.
            count++;
            if (tail == null)
            {
                tail = node;
                head = node;
            }
            else
            {
                tail.Parent = node;
                tail = node;
            }

            lastPosition = context.vwg;
        }

        table.Used = count;

        return head;
    }

    /// <summary>
    /// XORs length bytes of input, starting at offset, into output starting at index 0, so output
    /// must hold at least length bytes. The seed restarts at 1 on every call. This means the mask
    /// depends only on a byte's place in the block, and applying the method twice restores the
    /// data.
    /// </summary>
    public static void DecryptBlock(ref byte[] output, byte[] input, int offset, int length)
    {
        UInt32 seed = 1;
        for (int k = 0; k < length; k++)
        {
            // The seed is multiplied by 0x343FD and then 0x269EC3 is added, in 32-bit unsigned
            // arithmetic that wraps. In the XOR, the shift binds tighter than ^, and the byte cast
            // keeps bits 16 to 23 of the seed. For the first byte, 0x343FD + 0x269EC3 = 0x29E2C0,
            // so the mask is 0x29.
            seed = seed * 0x343FD;
            seed += 0x269EC3;
            output[k] = (byte)(input[offset + k] ^ seed >> 16);
        }
    }

    /// <summary>
    /// Adds up to length bytes of vwe to a running Adler-32, starting at vwg and never reading at
    /// or past vwf. The context position is read but not advanced. Passing 1 as adler starts a new
    /// checksum.
    /// </summary>
    public static uint ComputeAdler32(UInt32 adler, WriteContext context, Int32 length)
    {
        UInt32 sum1, sum2;

        // Computes the Adler32 checksum

        sum1 = adler & 0xffff;
        sum2 = adler >> 16;

        var position = System.Convert.ToInt32(context.vwg);
        var limit = System.Convert.ToUInt32(context.vwf);
        while (length > 0 && position < limit)
        {
            // 5552 is the zlib block limit: it is the largest run for which sum2 cannot overflow
            // 32 bits before the modulo by the prime 65521.
            var blockSize = Math.Min(length, 5552);
            length -= blockSize;

            for (uint index = 0; index < blockSize && position < limit; index++)
            {
                sum1 = sum1 + context.vwe[position];
                position++;
                sum2 = sum2 + sum1;
            }

            sum1 %= 65521;
            sum2 %= 65521;
        }

        // For example, adler 1 and the single byte 0x61 give sum1 = 98 and sum2 = 98, so the
        // result is 0x00620062.
        return (sum2 << 16) | (sum1 & 0xffff);

    }

    /// <summary>
    /// Reads one run code. It returns a run length, or 0 together with either a literal or '\0' in
    /// literal, so the caller must check both. The literal is cleared first so that a stale value
    /// from an earlier call cannot remain.
    /// </summary>
    public static uint ReadRunLength(WriteContext context, ref char literal)
    {

        UInt32 extra, total, result;

        extra = 0;
        char code = PrimitiveReader.rll(context);

        literal = Convert.ToChar(0);

        // Codes 1 to 15 are short runs of code + 3; for example, 5 gives 8.
        if (code >= 1 && code <= 15)
        {
            total = code;
            result = total + 3;


            return result;
        }

        // A zero code starts an extended run: 15, plus 255 for each further zero, plus the first
        // nonzero code, plus 3. For example, 0 followed by 0x20 gives 15 + 32 + 3 = 50. If the
        // zeros reach vwf, the method returns 0.
        if (code == 0)
        {
            extra = 15;

            while ((code = PrimitiveReader.rll(context)) == 0 && context.vwg < context.vwf)
                extra += 0xff;

            if (context.vwg >= context.vwf)
            {
                return 0;
            }

            total = extra + code;
            result = total + 3;


            return result;
        }

        // A code with any of bits 4 to 7 set is handed back as a literal, with a run of 0.
        if ((Convert.ToUInt32(code) & 0xf0) != 0)
        {
            literal = code;
        }

        return 0;

    }

    /// <summary>
    /// Builds a value from two rll reads: the low read without its bottom two bits, joined with the
    /// high read shifted left by 6. Those two bottom bits are returned in flags. For example, low
    /// 0x0D and high 0x01 give 3 | 64 = 67, with flags 1.
    /// </summary>
    public static Int32 ReadPackedValue(WriteContext context, ref UInt32 flags)
    {

        UInt16 low = PrimitiveReader.rll(context);
        UInt16 high = PrimitiveReader.rll(context);
        Int32 value = Convert.ToInt32((low >> 2) | (high << 6));
        flags = Convert.ToUInt32((low & 0x03));

        return value;
    }

    /// <summary>
    /// A nonzero first code is the value itself. Each zero adds 255 until a nonzero code arrives.
    /// For example, 0, 0, 7 gives 255 + 255 + 7 = 517.
    /// </summary>
    public static Int32 ReadVariableLength(WriteContext context)
    {

        Int32 total = 0;
        UInt16 code = PrimitiveReader.rll(context);
        if (code == 0)
        {
            total = 0xff;

            // The extension stops once fewer than two bytes remain before vwf. The last code read,
            // which may be 0, is still added.
            while ((code = PrimitiveReader.rll(context)) == 0 && (context.vwf - context.vwg) > 1)
                total += 0xff;
        }

        return total + code;

    }

    /// <summary>
    /// Adds one slot to CharMap, using the count field dje_zWLRBMA6XE3PMFGA_ejd, and always returns
    /// 0. The first call creates a one-element array.
    /// </summary>
    public static Int32 AppendItem(FontFile file)
    {

        if (file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd == 0)
            file.CharMap.dje_zYF7NGZR6_ejd = new TextBlockData[1];
        else
        {
            // On later calls the array length becomes RecordSize117 times the new count, and the
            // element at the old count is reset through TextUtilities.ResetState before the count
            // goes up.
            System.Array.Resize(ref file.CharMap.dje_zYF7NGZR6_ejd, CodeTables.RecordSize117 * ((int)file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd + 1));

            TextUtilities.ResetState(ref file.CharMap.dje_zYF7NGZR6_ejd[(int)file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd], 0, (int)CodeTables.RecordSize117);
        }

        file.CharMap.dje_zWLRBMA6XE3PMFGA_ejd++;

        return 0;
    }

    /// <summary>
    /// Copies count chars from source at offset and narrows each one with Convert.ToByte, which
    /// throws OverflowException above 255. The first four bytes are then read in machine byte
    /// order. offset moves by count, not by 4, and a count under 4 makes BitConverter throw.
    /// </summary>
    public static void ReadInt32FromChars(ref Int32 value, char[] source, ref int offset, Int32 count)
    {
        char[] buffer = new char[count];

        TextUtilities.CopyCharRange(ref buffer, 0, source, offset, count);

        var bytes = buffer.Select(m => Convert.ToByte(m)).ToArray();
        value = BitConverter.ToInt32(bytes, 0);

        offset = offset + count;
    }

    /// <summary>
    /// This is the byte-array form of the Int32 read. The Convert.ToByte step only copies the
    /// buffer, and offset again moves by count.
    /// </summary>
    public static void ReadInt32FromBytes(ref Int32 value, byte[] source, ref int offset, Int32 count)
    {

        var buffer = new byte[count];

        TextUtilities.CopyByteRange(ref buffer, 0, source, offset, count);

        var bytes = buffer.Select(m => Convert.ToByte(m)).ToArray();
        value = BitConverter.ToInt32(bytes, 0);

        offset = offset + count;


    }

    /// <summary>
    /// Unsigned Int32 read from chars, with the same narrowing, the same minimum of four, and
    /// offset advanced by count.
    /// </summary>
    public static void ReadUInt32FromChars(ref UInt32 value, char[] source, ref int offset, Int32 count)
    {
        char[] buffer = new char[count];

        TextUtilities.CopyCharRange(ref buffer, 0, source, offset, count);

        var bytes = buffer.Select(m => Convert.ToByte(m)).ToArray();
        value = BitConverter.ToUInt32(bytes, 0);

        offset = offset + count;
    }

    /// <summary>
    /// The bytes pass through a char buffer filled by TextUtilities.CopyCharsFromBytes and are
    /// narrowed back before the unsigned read.
    /// </summary>
    public static void ReadUInt32FromBytes(ref UInt32 value, byte[] source, ref int offset, Int32 count)
    {

        char[] buffer = new char[count];

        TextUtilities.CopyCharsFromBytes(ref buffer, 0, source, offset, count);

        var bytes = buffer.Select(m => Convert.ToByte(m)).ToArray();
        value = BitConverter.ToUInt32(bytes, 0);

        offset = offset + count;


    }

    /// <summary>
    /// Int64 read from chars. Each char must fit in a byte, count must be at least 8, and offset
    /// moves by count.
    /// </summary>
    public static void ReadInt64FromChars(ref long value, char[] source, ref int offset, Int32 count)
    {
        char[] buffer = new char[count];

        TextUtilities.CopyCharRange(ref buffer, 0, source, offset, count);

        var bytes = buffer.Select(m => Convert.ToByte(m)).ToArray();
        value = BitConverter.ToInt64(bytes, 0);

        offset = offset + count;
    }

    /// <summary>
    /// Int64 read from a byte range. The first eight copied bytes are used, and offset moves by
    /// count.
    /// </summary>
    public static void ReadInt64FromBytes(ref long value, byte[] source, ref int offset, Int32 count)
    {

        var buffer = new byte[count];

        TextUtilities.CopyByteRange(ref buffer, 0, source, offset, count);

        var bytes = buffer.Select(m => Convert.ToByte(m)).ToArray();
        value = BitConverter.ToInt64(bytes, 0);

        offset = offset + count;


    }

    /// <summary>
    /// value is replaced by a new array of count chars copied from source at offset, and offset
    /// moves past them.
    /// </summary>
    public static void ReadCharsFromBytes(ref char[] value, byte[] source, ref int offset, Int32 count)
    {
        char[] buffer = new char[count];

        TextUtilities.CopyCharsFromBytes(ref buffer, 0, source, offset, count);

        value = buffer;
        offset = offset + count;


    }
}
