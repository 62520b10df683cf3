/*
 * Writes a new CallerID to CallerID.dat in the folder from Utility.GetDirectory, then reads it
 * back and prints the result with the path.
 */
using System;
using System.IO;
using CallerIDObjects;

namespace Example
{
    class Program
    {
        static void Main()
        {
            string path = Path.Combine(Utility.GetDirectory(), "CallerID.dat");

            // The first using block closes the file before the second opens it for reading.
            using (FileStream stream = File.Create(path))
                Utility.DoBinarySerialization(stream, new CallerID());

            using (FileStream stream = File.OpenRead(path))
                Console.WriteLine("読み込みました: " + Utility.BinaryDeserialize(stream) + " (" + path + ")");
        }
    }
}
