/*
 * Opens an IFC file as an IfcStore, applies geometry tolerances from the application's appSettings
 * to its model factors, and builds the 3D geometry context only when the store holds no geometry
 * yet. The settings step runs before context creation so that the overridden precision and
 * deflection values shape the tessellation. CarregaCoordenadaDeMundo then works on a loaded store,
 * climbing the placement hierarchy from the first local placement found up to its root.
 */
using System;
using System.Configuration;
using System.IO;
using Microsoft.Extensions.Logging;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.IO;
using Xbim.ModelGeometry.Scene;
using Xbim.Presentation;

namespace SimplificadorIFC
{
    public class CarregadorModelo
    {
        
        #region Métodos Públicos

        public IfcStore CarregaModelo(string caminho_ifc)
        {
            
            var credentials = new XbimEditorCredentials {ApplicationFullName = "SimplificadorIFC", ApplicationVersion = "1.0", EditorsOrganisationName = "VelroTor"};
            double? databaseSizeThreshold = CalculaDatabaseSizeThreshold(caminho_ifc);
            IfcStore model = IfcStore.Open(caminho_ifc, credentials, databaseSizeThreshold);
            
            SetaConfiguracoesModelo(model);
            
            // Geometry is generated only when none exists, so an already-meshed store is not
            // meshed again; CreateContext gets no progress callback and true as its second
            // argument.
            if (model.GeometryStore.IsEmpty) //precisa de geometria primeiro
            {
                var context = new Xbim3DModelContext(model);
                context.CreateContext(null, true);
            }

            XbimModelPositioningCollection myPositioning = new XbimModelPositioningCollection();
            myPositioning.AddModel(model.ReferencingModel);

            return model;
        }

        /// <summary>
        /// Returns the root of the placement chain that starts at the first IIfcLocalPlacement in
        /// the store's instance enumeration, or null when the model has none; the loop returns on
        /// that first match, so no other placement is examined.
        /// </summary>
        public IIfcLocalPlacement CarregaCoordenadaDeMundo(IfcStore modelo)
        {
            foreach (var instance in modelo.Instances)
            {
                if (instance is IIfcLocalPlacement coordenadaLocal)
                {
                    return BuscaCoordenadaDeMundo(coordenadaLocal);
                }
            }
            return null;
        }

        #endregion

        #region Métodos Privados
        /// <summary>
        /// The size in MB counts 1,000,000 bytes per MB and uses integer division, so a
        /// 150,500,000-byte file gives 150 and a threshold of 155; files of 100 MB or less return
        /// null.
        /// </summary>
        private double? CalculaDatabaseSizeThreshold(string caminho_ifc)
        {
            FileInfo ifcInformations = new FileInfo(caminho_ifc);
            double ifcSizeMB = ifcInformations.Length / 1000000;
            double? databaseSizeThresholdMB = null;
            //Aumenta o threshold somente quando o IFC for muito grande.
            if (ifcSizeMB > 100)
            {
                databaseSizeThresholdMB = ifcSizeMB + 5;
            }

            return databaseSizeThresholdMB;
        }

        private IIfcLocalPlacement BuscaCoordenadaDeMundo(IIfcLocalPlacement coordenadaLocal)
        {
            IIfcLocalPlacement coordenadaDeMundo = null;
            var coordenadaLocalAtual = coordenadaLocal;
            bool achou = false;
            // Each pass moves to PlacementRelTo until it reaches a placement with no parent, which
            // is the one returned; a null start returns null without entering the loop.
            while (coordenadaLocalAtual != null && !achou)
            {
                var coordenadaLocalAnterior = (IIfcLocalPlacement) coordenadaLocalAtual.PlacementRelTo;
                if (coordenadaLocalAnterior == null)
                {
                    coordenadaDeMundo = coordenadaLocalAtual;
                    achou = true;
                }
                else
                {
                    coordenadaLocalAtual = coordenadaLocalAnterior;
                }
            }

            return coordenadaDeMundo;
        }

        private void SetaConfiguracoesModelo(IfcStore modelo)
        {

            #region Parametros de geração de geometria (impacta performance e tamanho do arquivo)

            IModelFactors factor = modelo.ModelFactors;
            if (factor != null)
            {
                // Each factor keeps its current value unless appSettings holds a convertible
                // override; the deflection tolerance override is read in millimetres and scaled by
                // OneMilliMeter, so 5 in a metre-based model becomes 0.005.
                factor.Precision = GetDoubleProperty("ModelFactors_Precision", factor.Precision);
                factor.ProfileDefLevelOfDetail = GetIntProperty("ModelFactors_ProfileDefLevelOfDetail", factor.ProfileDefLevelOfDetail);

                // coaratamento dos parametros de curvatura de linha e curpatura de curva
                factor.DeflectionTolerance = GetDoubleProperty("ModelFactors_DeflectionTolerance", factor.DeflectionTolerance / factor.OneMilliMeter) * factor.OneMilliMeter;
                factor.DeflectionAngle = GetDoubleProperty("ModelFactors_DeflectionAngle", factor.DeflectionAngle);
            }
                
            modelo.UserDefinedId = 0;
            #endregion

        }

        private double GetDoubleProperty(string propertyName, double defaultValue)
        {
            string propertyValue = ConfigurationManager.AppSettings[propertyName];
            if (propertyValue == null)
            {
                return defaultValue;
            }
            try
            {
                return Convert.ToDouble(propertyValue);
            }
            catch (Exception e)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Same rule as GetDoubleProperty: a missing key yields defaultValue.
        /// </summary>
        private int GetIntProperty(string propertyName, int defaultValue)
        {
            string propertyValue = ConfigurationManager.AppSettings[propertyName];
            if (propertyValue == null)
            {
                return defaultValue;
            }
            try
            {
                // Text with a fractional part such as 2.5 fails Convert.ToInt32 and falls back to
                // defaultValue, as does text outside the int range.
                return Convert.ToInt32(propertyValue);
            }
            catch (Exception e)
            {
                return defaultValue;
            }
        }
        #endregion
        
    }
}
