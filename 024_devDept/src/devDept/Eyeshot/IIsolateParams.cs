using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What an isolation test needs of a drawing pass: whether the parent block reference is
    /// isolated already, and the chain of block references being drawn.
    /// </summary>
    internal interface IIsolateParams
    {
        bool ParentIsolated { get; }

        Stack<BlockReference> Parents { get; }
    }
}
