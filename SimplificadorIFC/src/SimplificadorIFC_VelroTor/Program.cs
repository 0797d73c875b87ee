/*
 * Command-line entry point. With no arguments it does nothing, and with "--version" as the first
 * argument it prints a version line. Otherwise the first two arguments are the input and output
 * paths, and any later ones are option flags. Simplification runs only when an output path is
 * given. If xBIM throws, the input file is copied unchanged to the output and the message is
 * printed; any other exception only has its message printed.
 */
using System;
using System.Windows;
using Xbim.Ifc;
using SimplificadorIFC_VelroTor;
using Xbim.Common.Exceptions;
using System.Collections.Generic;

namespace SimplificadorIFC_VelroTor
{
    static class Program
    {

        [STAThread]
        static void Main(string[] args)
        {
            if(args.Length>0)
            {
                if (args[0] == "--version")
                {
                    MostraNumeroVersao();
                }
                else
                {
                    RodaSimplificador(args);
                }
            }
        }

        
        private static void MostraNumeroVersao()
        {
            Console.WriteLine("VelroTor Simplificador IFC revisão 1064");
        }

       
        private static void RodaSimplificador(string[] args)
        {
            string arquivoASerAbertoDirectory = args[0];
            string caminhoIfcGeradoDirectory = args.Length > 1 ? args[1] : null;

            List<string> parametrosAdicionais = CriaListaParametrosAdicionais(args);

            // Flags are matched by exact, case-sensitive equality anywhere from the third argument
            // on. Unknown ones are ignored.
            bool accumulaLocalPlacements = parametrosAdicionais.Contains("accumulaLocalPlacements");
            bool simplificaTudo = parametrosAdicionais.Contains("simplificaTudo");

            if (arquivoASerAbertoDirectory != null && caminhoIfcGeradoDirectory != null)
            {
                var simplificador = new AppSimplificadorIFC.SimplificadorIFC();
                try
                {
                    simplificador.SimplificarIFC(arquivoASerAbertoDirectory, caminhoIfcGeradoDirectory, accumulaLocalPlacements, simplificaTudo);
                    Console.WriteLine("Simplificação bem sucedida!");
                }
                catch (XbimException xbimException)
                {
                    simplificador.CopiaEntradaNaSaida(arquivoASerAbertoDirectory, caminhoIfcGeradoDirectory);
                    Console.WriteLine(xbimException.Message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        private static List<string> CriaListaParametrosAdicionais(string[] args)
        {
            List<string> parametrosAdicionais = new List<string>{};

            if (args.Length > 2)
            {
                for (int i = 2; i < args.Length; i++)
                {
                    parametrosAdicionais.Add(args[i]);
                }
            }

            return parametrosAdicionais;
        }
    }
}
