using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using devDept.Graphics;
using devDept.Eyeshot;
using System.IO;
using devDept.Eyeshot.Control;
/// <summary>
/// A named set of annotations tied to an owning rectangle. Only the note can change after
/// construction.
/// </summary>
internal sealed class AnnotationGroup
{
    private readonly RotatedRectangle owner;
    private readonly string name;
    private readonly IReadOnlyList<LineAnnotation> members;
    private string note = string.Empty;
    private readonly MemberDescriptor options;

    public AnnotationGroup(RotatedRectangle owner, IReadOnlyList<LineAnnotation> members, string? name, string? note, MemberDescriptor options)
    {
        this.owner = owner;
        this.name = name ?? string.Empty;
        this.members = members ?? throw new ArgumentNullException(StringTable.lha(873908060));
        // Goes through SetNote so construction and later edits share one path.
        SetNote(note ?? string.Empty);
        this.options = options ?? throw new ArgumentNullException(StringTable.lha(873908043));
    }

    public RotatedRectangle GetOwner() => this.owner;
    public string GetName() => name;
    public IReadOnlyList<LineAnnotation> GetMembers() => members;
    public string GetNote() => note;
    public void SetNote(string value) => note = value;
    public MemberDescriptor GetOptions() => this.options;

    public override string ToString() => StringTable.lha(873908150) + GetName() + StringTable.lha(873908131) + GetNote() + StringTable.lha(873896033);
}
