using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

    [Serializable]
    internal sealed class LicenseRestrictions : LicenseItem
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private TypedItemCollection included;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private TypedItemCollection excluded;

        public LicenseRestrictions()
        {

            this.included = new TypedItemCollection();
            this.included.wsp(new ChangeHandler(this.OnIncludedChanged));
            this.excluded = new TypedItemCollection();
            this.excluded.wsp(new ChangeHandler(this.OnExcludedChanged));
            return;
            
        }

        private void OnExcludedChanged(object sender, CollectionChangeEventArgs e)
        {
            this.vrb(sender, "didEntitlementIds", e);
            return;
        }

        private void OnIncludedChanged(object sender, CollectionChangeEventArgs e)
        {
            this.vrb(sender, "obtainedEntitlementIds", e);
            return;
        }

        public override string Title()
        {
            return Translator.Translate("6d95fac6-f380-4256-9143-6dcea3dda8e3", new object[0]);
        }

        public override string Identifier()
        {
            return "3d7963bf-25f1-4040-8a88-ccb26cee09d3";
        }

        public TypedItemCollection GetIncluded()
        {
            return this.included;
        }

        public TypedItemCollection GetExcluded()
        {
            return this.excluded;
        }

        public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator2 validator)
        {

            // GetStatus uses the same check, so the status and validation results agree.
            if (!this.IsAllowed(validator))
            {
                return validator.ReportError("478b010b-8c8d-4b51-8e34-22a19f399018", this, new object[0]);
            }

            return base.Validate(validator);
        }

        /// <summary>
        /// Exclusions are checked first and take priority over inclusions. An empty include list
        /// allows every system that is not excluded.
        /// </summary>
        protected bool IsAllowed(LicenseValidator2 validator)
        {

            OperatingSystemInfo current = OperatingSystemInfo.GetCurrent();

            foreach (OperatingSystemInfo system in this.excluded)
            {
                if (current.IsCompatibleWith(system))
                {
                    return false;
                }
            }

            if (this.included.Count == 0)
            {
                return true;
            }

            foreach (OperatingSystemInfo system in this.included)
            {
                if (current.IsCompatibleWith(system))
                {
                    return true;
                }
            }

            return false;
        }

        public override ValidationStatus GetStatus(LicenseValidator2 validator)
        {
            if (!this.IsAllowed(validator))
            {
                return ValidationStatus.Failure;
            }

            return base.GetStatus(validator);
        }

        protected override bool ReadXml(XmlReader reader)
        {

            // Both lists are cleared first, so reading replaces the contents and does not merge
            // them.
            this.excluded.Clear();
            this.included.Clear();
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return true;
            }

            reader.Read();
            while (!reader.EOF)
            {
                if (reader.IsStartElement())
                {
                    string name = reader.Name;
                    // The element names are read into the same collections that WriteXml writes
                    // them from: didEntitlementIds holds the included systems and
                    // obtainedEntitlementIds holds the excluded ones.
                    if (name == "didEntitlementIds")
                    {
                        if (!LicenseRestrictions.ReadSystems(this.included, reader))
                        {
                            return false;
                        }

                        continue;
                    }

                    if (name == "obtainedEntitlementIds")
                    {
                        if (!LicenseRestrictions.ReadSystems(this.excluded, reader))
                        {
                            return false;
                        }

                        continue;
                    }

                    if (name == "libraryIdentifier")
                    {
                        if (!this.vry(reader))
                        {
                            return false;
                        }

                        continue;
                    }

                    // Unknown child elements are skipped, so newer content still loads.
                    reader.Skip();
                }
                else
                {
                    // The first non-start node is taken to be this element's end tag. It is
                    // consumed and reading stops.
                    reader.Read();
                    break;
                }
            }

            return true;
        }

        private static bool ReadSystems(TypedItemCollection target, XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return true;
            }

            reader.Read();
            while (!reader.EOF)
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "entitlementId")
                    {
                        OperatingSystemInfo system = new OperatingSystemInfo();
                        if (!system.ReadXml(reader))
                        {
                            return false;
                        }

                        target.AddItem(system);
                    }
                    else
                    {
                        reader.Skip();
                    }
                }
                else
                {
                    reader.Read();
                    break;
                }
            }

            return true;
        }

        protected override bool WriteXml(XmlWriter writer, SerializationContext context)
        {

            // An empty list writes no element. Reading that back gives an empty list again, and an
            // empty include list means every system is allowed.
            if (this.included.Count > 0)
            {
                writer.WriteStartElement("didEntitlementIds");

                foreach (OperatingSystemInfo system in this.included)
                {
                    if (!system.WriteXml(writer))
                    {
                        return false;
                    }
                }

                writer.WriteEndElement();
            }

            if (this.excluded.Count > 0)
            {
                writer.WriteStartElement("obtainedEntitlementIds");

                foreach (OperatingSystemInfo system in this.excluded)
                {
                    if (!system.WriteXml(writer))
                    {
                        return false;
                    }
                }

                writer.WriteEndElement();
            }

            return true;
        }

        protected internal override void Refresh()
        {

            base.Refresh();
            // Both collections are locked after the refresh so they cannot be changed afterwards.
            this.included.Lock();
            this.excluded.Lock();
            return;
        }
    }
