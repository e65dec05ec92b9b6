/*
 * Adds asynchronous line reading and writing to an open SerialPort by working on its BaseStream,
 * so the port's Encoding and NewLine decide the bytes. Reading collects one byte at a time until
 * the text ends with NewLine, then returns the text without that ending. Writing appends NewLine
 * and flushes.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.IO.Ports;

namespace Brirorex.IO
{
    public static class AmExstendedSerial
    {
        public static async Task<string> ReadLineAsync(this SerialPort serialPort)
        {
            byte[] buffer = new byte[1];
            char[] chars = new char[serialPort.Encoding.GetMaxCharCount(1)];
            Decoder decoder = serialPort.Encoding.GetDecoder();
            string ret = string.Empty;
            do
            {
                await serialPort.BaseStream.ReadAsync(buffer, 0, 1);
                ret += new string(chars, 0, decoder.GetChars(buffer, 0, 1, chars, 0));
            } while (!ret.EndsWith(serialPort.NewLine));
            return ret.Substring(0, ret.Length - serialPort.NewLine.Length);
        }
        public static async Task WriteLineAsync(this SerialPort serialPort, string str)
        {
            byte[] buffer = serialPort.Encoding.GetBytes(str + serialPort.NewLine);
            await serialPort.BaseStream.WriteAsync(buffer, 0, buffer.Length);
            await serialPort.BaseStream.FlushAsync();
        }
    }
}
