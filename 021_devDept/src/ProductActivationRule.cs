using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

    [Serializable]
    internal sealed class ProductActivationRule : LicenseItem
    {
        private static readonly List<string> labels;

        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string statusText;

        static ProductActivationRule()
        {

            labels = new List<string>
            {
                "Allow a 2-week trial",
                "Entitlement not found",
                "License expired"
            };
            return;
            
        }

        public ProductActivationRule()
        {
            return;
        }

        public override string GetDisplayName()
        {
            return Translator.Translate("4cb3d0bf-a196-45eb-9c3d-4e0a0c5eecbd", new object[0]);
        }

        public override string GetDescription()
        {
            return "284e19bb-b686-429f-ab19-7228de2c908c";
        }

        public override string GetStatusText()
        {
            // Before the first Validate call, the status falls back to the trial text.
            return this.statusText ?? "Allow a 2-week trial";
        }

        public override IList<string> GetLabels()
        {
            return ProductActivationRule.labels;
        }

        /// <summary>
        /// Returns null when the status is None or Error. Otherwise it returns true when the status
        /// is later than GracePeriod in the enum's order.
        /// </summary>
        protected bool? EvaluateStatus(LicenseValidator2 validator)
        {
            SharedVersionInfo status = EnvironmentProvider.hex();
            if (status == SharedVersionInfo.None || status == SharedVersionInfo.Error)
            {
                return null;
            }

            return status > SharedVersionInfo.GracePeriod;
        }

        public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator2 validator)
        {
            // Null gives the trial text, true gives "License expired", and false gives
            // "Entitlement not found". All three texts must stay in the labels list.
            bool? expired = this.EvaluateStatus(validator);
            if (!expired.HasValue)
            {
                this.statusText = "Allow a 2-week trial";
            }
            else
            {
                this.statusText = expired.Value ? "License expired" : "Entitlement not found";
            }

            return base.Validate(validator);
        }

        protected override bool WriteContent(XmlWriter writer, SerializationContext context)
        {
            // Content is written only while signing. Any other context writes nothing but still
            // reports success.
            if (context == SerializationContext.Signing)
            {
                this.vsi(DocumentItem.wfx);
            }

            return true;
        }

        protected override bool ReadContent(XmlReader reader)
        {
            return this.vrz(reader);
        }

        public sealed class NoOpState
        {
            public NoOpState()
            {
                return;
            }
        }
    }
