/*
 * Reads a text file line by line with a three-state parser and adds a Triangle2 to the given
 * collection for each group with exactly three vertex lines. Keywords and the number culture are
 * looked up through StringResolver. The file-name constructor reads at once, and Dispose does
 * nothing. A file that cannot be opened leaves the collection unchanged.
 */
using System;
using System.Globalization;
using System.IO;

internal sealed class StlReader : IDisposable
{
    public StlReader()
    {
    }

    public StlReader(string fileName, EntityCollection entities)
    {
        Read(fileName, entities);
    }

    public void Dispose()
    {
    }

    private void Read(string fileName, EntityCollection entities)
    {
        // state 0 waits for a first keyword line, 1 for a line carrying a normal, and 2 for vertex
        // lines and the line that ends the triangle.
        int state = 0;
        int vertexCount = 0;
        float[] normal = new float[3];
        float[,] vertices = new float[3, 3];
        CultureInfo culture = new CultureInfo(StringResolver.Lookup(965905054));

        StreamReader reader;

        try
        {
            FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            reader = new StreamReader(stream);
        }
        catch (Exception)
        {
            return;
        }

        while (!reader.EndOfStream)
        {
            // Runs of spaces or tabs, leading ones included, count as one separator, so the
            // keyword is always token 0.
            string[] tokens = reader.ReadLine().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0)
                continue;

            switch (state)
            {
                case 0:
                    if (tokens[0].Equals(StringResolver.Lookup(965895931)))
                        state = 1;
                    break;

                case 1:
                    if (tokens[0].Equals(StringResolver.Lookup(965895927)))
                    {
                        normal[0] = (float)Convert.ToDouble(tokens[2], culture);
                        normal[1] = (float)Convert.ToDouble(tokens[3], culture);
                        normal[2] = (float)Convert.ToDouble(tokens[4], culture);
                        vertexCount = 0;
                        state = 2;
                    }
                    break;

                case 2:
                    if (tokens[0].Equals(StringResolver.Lookup(965895903)))
                    {
                        // Only the first three vertex lines are kept; any extra ones are ignored.
                        if (vertexCount <= 2)
                        {
                            vertices[vertexCount, 0] = (float)Convert.ToDouble(tokens[1], culture);
                            vertices[vertexCount, 1] = (float)Convert.ToDouble(tokens[2], culture);
                            vertices[vertexCount, 2] = (float)Convert.ToDouble(tokens[3], culture);
                            vertexCount++;
                        }
                    }
                    else if (tokens[0].Equals(StringResolver.Lookup(965873897)))
                    {
                        // A triangle is added only with exactly three vertices; either way, the
                        // parser goes back to waiting for the next normal line.
                        if (vertexCount == 3)
                        {
                            Coord3 first = new Coord3(vertices[0, 0], vertices[0, 1], vertices[0, 2]);
                            Coord3 second = new Coord3(vertices[1, 0], vertices[1, 1], vertices[1, 2]);
                            Coord3 third = new Coord3(vertices[2, 0], vertices[2, 1], vertices[2, 2]);

                            entities.Add(new Triangle2(first, second, third));
                        }

                        state = 1;
                    }
                    break;
            }
        }

        reader.Close();
    }
}
