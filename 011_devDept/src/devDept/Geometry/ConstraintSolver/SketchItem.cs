/*
 * Base for every solvable sketch item, holding its owning Sketch, its Id, a destroyed flag and a
 * link to an Eyeshot entity. The solver queries items through the virtual EnumerateParams,
 * EnumerateBasisValues and HasChanges hooks, which yield nothing or report no change until
 * overridden. XML and binary serialization both store the Id or document, and Destroy removes the
 * item from its document once. SolveForConnectedEntities asks the document to collect items
 * related to this one and solves only that subsystem.
 */
using System;

namespace devDept.Geometry.ConstraintSolver
{
	[Serializable]
	public abstract class SketchItem : SketchBase
    {
        /// <summary>
        /// Pairs this item with its Eyeshot entity; each constructor creates a new pair, so copies
        /// never share it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal LinkedPair<SketchItem, Eyeshot.Entities.Entity> entityLink;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Sketch document;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool isDestroyed;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Id id;

		#region Constructors

		/// <summary>
		/// Copies keep the source's Id and destroyed state but get their own entity link.
		/// </summary>
		protected SketchItem(SketchItem another) : base(another) {
            SetDestroyed(another.IsDestroyed);
            SetId(another.GetId());
            CreateEntityLink();
        }

		protected SketchItem() {
            entityLink = new LinkedPair<SketchItem, Eyeshot.Entities.Entity>(this);
            CreateEntityLink();
        }

        /// <summary>
        /// With a null model the item has no document and no Id.
        /// </summary>
        internal SketchItem(Sketch model) {

            if (model != null)
            {
                SetDocument(model);
                SetId(model.idGenerator.New());
            }
            CreateEntityLink();
        }

		protected SketchItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
            SetDocument((Sketch)info.GetValue(StringResources.GetString(922894929), typeof(Sketch)));
            CreateEntityLink();
        }

		#endregion

        private void CreateEntityLink()
        {
            entityLink = new LinkedPair<SketchItem, Eyeshot.Entities.Entity>(this);
        }

        internal virtual Sketch GetDocument() {
            return this.document;
        }

        internal virtual void SetDocument(Sketch model) {
            this.document = model;
        }

        public bool IsDestroyed {get {return isDestroyed;}}

        private void SetDestroyed(bool value) {
            isDestroyed = value;
        }

        internal override Id GetId() {
            return id;
        }

        internal override void SetId(Id value) {
            id = value;
        }

        internal override SketchBase GetSketchBase() {
			return GetDocument();
		}

		/// <summary>
		/// Leaf items contain nothing to search, so any lookup fails with null.
		/// </summary>
		internal override ISketchBase FindById(Id itemId) {
			return null;
		}

        internal virtual System.Collections.Generic.IEnumerable<Param> EnumerateParams() {
            yield break;
        }

        internal virtual System.Collections.Generic.IEnumerable<Scalar> EnumerateBasisValues() {
            yield break;
        }

        /// <summary>
        /// The flag is set before RemoveItem, so a repeated or re-entrant call returns at once and
        /// OnDestroyed runs only once.
        /// </summary>
        public virtual void Destroy()
        {
            if (IsDestroyed)
                return;

            SetDestroyed(true);

            if (GetDocument() != null)
                GetDocument().RemoveItem(this);

            OnDestroyed();
        }

        private protected virtual void OnDestroyed() {
		}

		/// <summary>
		/// The Id attribute is written first, then subclass attributes; ReadXml reads in the same
		/// order.
		/// </summary>
		internal virtual void WriteXml(System.Xml.XmlTextWriter writer) {
            writer.WriteAttributeString(StringResources.GetString(922910511), GetId().ToString());
            WriteXmlAttributes(writer);
        }

        private protected virtual void WriteXmlAttributes(System.Xml.XmlTextWriter writer) {
		}

		internal virtual void ReadXml(System.Xml.XmlNode node) {
            AssignId(node.Attributes[StringResources.GetString(922910511)].Value);
            ReadXmlAttributes(node);
        }

        /// <summary>
        /// Parses the text with the document's Id generator. When an alias map exists, the item
        /// keeps its current Id and the map records parsed Id to current Id, letting later
        /// references to the stored Id be redirected; otherwise the parsed Id replaces the current
        /// one.
        /// </summary>
        internal void AssignId(string idText)
        {
            Id newId = this.GetDocument().idGenerator.Create(idText);

            if (this.GetDocument().IdAliases != null)
            {
                this.GetDocument().IdAliases[newId] = this.GetId();
                return;
            }

            this.SetId(newId);
        }

        private protected virtual void ReadXmlAttributes(System.Xml.XmlNode node) {
		}

		/// <summary>
		/// By default an item counts as changed only when it is degenerate.
		/// </summary>
		internal virtual bool HasChanges() {
			return this.IsDegenerateCore();
		}

        private protected virtual bool IsDegenerateCore() {
			return false;
		}

		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
            info.AddValue(StringResources.GetString(922894929), GetDocument());
		}

		public virtual devDept.Serialization.SketchItemSurrogate ConvertToSurrogate() {
			return null;
		}

		/// <summary>
		/// Uses the document field directly, so the item must belong to a document.
		/// </summary>
		public solveFailureType SolveForConnectedEntities()
		{
			ConstraintSystemSolver result = new ConstraintSystemSolver();
            document.CollectSolveItems(result, null, this);
			return result.Solve();
		}
	}
}
