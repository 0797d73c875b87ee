using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;

namespace devDept.Serialization
{
    public abstract class AnalyticSurfSurrogate : Surrogate<AnalyticSurf>
    {
        /// <summary>
        /// Each subclass must create the concrete surface type.
        /// </summary>
        protected abstract override AnalyticSurf ConvertToObject();

        public AnalyticSurfSurrogate(AnalyticSurf analyticSurf) : base(analyticSurf)
        {
        }

		public int Index { get; set; }

        protected override void CopyDataToObject(AnalyticSurf analyticSurf)
        {
            analyticSurf.Index = Index;
        }

        protected override void CopyDataFromObject(AnalyticSurf analyticSurf)
        {
            Index = analyticSurf.Index;
        }

        public static implicit operator AnalyticSurf(AnalyticSurfSurrogate surrogate)
        {
            // ReferenceEquals tests for null without invoking any == overload.
            if (object.ReferenceEquals(surrogate, null))
                return null;

			return surrogate.ConvertToObject();
		}

		public static implicit operator AnalyticSurfSurrogate(AnalyticSurf source)
		{
			if (source == null)
				return null;
			
			return source.ConvertToSurrogate();
		}
    }
}
