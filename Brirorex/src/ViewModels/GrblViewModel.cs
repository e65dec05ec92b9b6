/*
 * Drives a G-code controller over one serial port and mirrors its traffic into a short numbered
 * on-screen log. The constructor builds commands to connect, disconnect, jog, zero and run a
 * stepped sweep. Each motion command sets the shared busy flag, drains stale input, then sends
 * lines one at a time through executeGCode, which writes a line and awaits the first non-empty
 * reply before the next is sent. Every sent line and reply passes through writeConsoleLine. The
 * single Port object and IsConnected carry the connection state that the commands' can-execute
 * predicates test.
 */
using Brirorex.Controls;
using Brirorex.Helpers;
using Brirorex.IO;
using PropertyChanged;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Brirorex.ViewModels
{
    public class GrblViewModel : INotifyPropertyChanged
    {
        private int stepSize = 5;
        private int stepCount = 0;
        /// <summary>
        /// Static, so all instances share one log counter; it is printed with the "0000" format, so
        /// 7 shows as "0007", and values past 9999 simply widen.
        /// </summary>
        static private int lineNo = 0;
        /// <summary>
        /// Only a default; connect overwrites PortName with selectedPort before every Open.
        /// </summary>
        private SerialPort Port = new SerialPort("COM10", 115200);
        /// <summary>
        /// Empty means no port has been chosen yet, which makes ConnectCommand show the selection
        /// dialog; once set it is kept, so later connects reuse it without asking.
        /// </summary>
        private string selectedPort = "";
        /// <summary>
        /// Set while a jog, zero or run awaits its replies, so no second one reads them instead.
        /// </summary>
        private bool busy;
        private CancellationTokenSource cancelTokensource = new CancellationTokenSource();
        public GrblViewModel()
        {
            ConsoleText = new ObservableCollection<string>();
            ConnectCommand = new RelayCommand(
                async () =>
                {
                    // If the dialog is cancelled, selectedPort stays empty and connect still runs;
                    // setting an empty PortName throws, and connect's catch logs that as a
                    // connection error.
                    if(string.IsNullOrEmpty(selectedPort))
                    {
                        SelectSerialPortDialog dialog = new SelectSerialPortDialog();
                        dialog.ShowDialog();
                        if(dialog.DialogResult == true)
                        {
                            selectedPort = dialog.SelectedPort;
                        }
                    }
                    await connect();
                }, () => !IsConnected);
            DisconnectCommand = new RelayCommand(async () =>
            {
                await disconnect();
            }, () => IsConnected);
            JogPosCommand = new RelayCommand(async () =>
            {
                busy = true;
                // Discards buffered input so an earlier unsolicited line is not taken as the reply
                // to the first command below.
                Port.ReadExisting();
                await executeGCode("g21");
                await executeGCode("g91");
                // g21 selects millimetres and g91 relative moves, so Stepsize 5 sends "g1 x5
                // f9000" and moves 5 mm from wherever the axis is.
                await executeGCode($"g1 x{Stepsize} f9000");
                busy = false;
            }, () => IsConnected && !busy);
            JogNegCommand = new RelayCommand(async () =>
            {
                busy = true;
                Port.ReadExisting();
                await executeGCode("g21");
                await executeGCode("g91");
                // The negated step makes Stepsize 5 send "g1 x-5 f9000".
                await executeGCode($"g1 x{-Stepsize} f9000");
                busy = false;
            }, () => IsConnected && !busy);
            ZeroCommand = new RelayCommand(async () =>
            {
                busy = true;
                Port.ReadExisting();
                await executeGCode("g21");
                // g92 declares the current position to be the origin without moving the axis.
                await executeGCode("g92 X0 Y0 Z0");
                busy = false;
            }, () => IsConnected && !busy);
            RunCommand = new RelayCommand(async () =>
            {
                busy = true;
                Port.ReadExisting();
                await executeGCode("g21");//set units to mm
                await executeGCode("g90");//set to absolute positioning
                await executeGCode("g92 X0 Y0 Z0");//reset coordinates
                await executeGCode("g1 x0 f9000"); //set speed
                // In absolute mode, StepCount 4 with Stepsize 5 targets x-5, x-10 and x-15, each
                // followed by a one-second g4 dwell. Starting at 1 gives StepCount-1 moves, and
                // StepCount 0 or 1 gives none before the return to x0.
                for(int i = 1; i < StepCount; i++)
                {
                    await executeGCode($"g1 x{i * -Stepsize} f9000");
                    await executeGCode("g4 p1.0");

                }
                await executeGCode("g1 x0 f9000");
                busy = false;
            }, () => IsConnected && !busy);


        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand ConnectCommand { get; }
        public ICommand DisconnectCommand { get; }
        public ICommand JogPosCommand { get; }
        public ICommand JogNegCommand { get; }
        public ICommand ZeroCommand { get; }
        public ICommand RunCommand { get; }
        public ICommand CancelCommand { get; }


        /// <summary>
        /// Step length in millimetres used by both jog commands and the run sweep; the setter
        /// ignores unchanged values.
        /// </summary>
        public int Stepsize
        {
            get => stepSize; set
            {
                if (stepSize == value)
                    return;

                stepSize = value;
            }
        }

        /// <summary>
        /// Number of positions in the run sweep, counting the starting x0.
        /// </summary>
        public int StepCount
        {
            get => stepCount; set
            {
                if (stepCount == value)
                    return;

                stepCount = value;
            }
        }

        public ObservableCollection<string> ConsoleText { get; set; }

        public bool IsConnected { get; set; }

        /// <summary>
        /// Callers run on thread-pool tasks, so the update is posted to the UI dispatcher. Removing
        /// down to nine before adding keeps at most ten lines, and the number is taken and
        /// incremented inside the posted delegate.
        /// </summary>
        private void writeConsoleLine(string line)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                while(ConsoleText.Count > 9)
                {
                    ConsoleText.RemoveAt(0);
                }
                ConsoleText.Add($"{lineNo.ToString("0000")}: {line.TrimEnd('\r', '\n')}");
                lineNo++;
            });
        }

        /// <summary>
        /// Opens the port, sends G0X0Y0 and reads lines until one contains OK in any case, then
        /// closes and returns true. On any exception it closes the port if open and returns false,
        /// with progress written to Console.
        /// </summary>
        private bool test()
        {
            try
            {
                Port.Open();
                Console.WriteLine("_open");
                Port.ReadExisting();
                Console.WriteLine("_readExisting");
                Port.WriteLine("G0X0Y0");
                Console.WriteLine("_writing");
                string line = "";
                Console.WriteLine("_reading");
                while(!line.ToUpper().Contains("OK"))
                {
                    line = Port.ReadLine();
                    Console.WriteLine("_line: " + line);
                }
                Port.Close();
                Console.WriteLine("_close");
                return true;
            }
            catch(Exception ex)
            {
                Console.WriteLine("_exception: " + ex);
            }
            if(Port.IsOpen)
            {
                Port.Close();
                Console.WriteLine("_close2");
            }
            Console.WriteLine("_exit2");
            return false;
        }

        /// <summary>
        /// Open runs on a separate task so the caller does not wait on it; IsConnected ends true or
        /// false depending on whether Open threw.
        /// </summary>
        private async Task connect()
        {
            writeConsoleLine("connecting");
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    Port.PortName = selectedPort;
                    Port.Open();
                    writeConsoleLine("connected");
                    IsConnected = true;
                }
                catch(Exception ex)
                {
                    writeConsoleLine("error connecting: " + ex);
                    IsConnected = false;
                }
            });

        }

        /// <summary>
        /// Marks the view model disconnected whether or not the port was open.
        /// </summary>
        private async Task disconnect()
        {
            writeConsoleLine("disconnecting");
            await Task.Factory.StartNew(() =>
            {
                if(Port.IsOpen)
                {
                    Port.Close();
                    writeConsoleLine("disconnected");
                }
                else
                {
                    writeConsoleLine("was already disconnected");

                }
                IsConnected = false;
            });
        }

        /// <summary>
        /// The gcode is logged before the open check, so it appears even when it cannot be sent.
        /// </summary>
        private async Task executeGCode(string gcode)
        {
            writeConsoleLine(gcode);
            if(!Port.IsOpen)
            {
                writeConsoleLine("error: port is not open");
                return;
            }
            await AmExstendedSerial.WriteLineAsync(Port, gcode);
            string response = "";
            // Lines that are empty after trimming CR and LF, and null reads, keep the loop
            // waiting; only the first non-empty reply is logged, and the caller's next command
            // goes out after it.
            while(string.IsNullOrEmpty(response))
            {
                response = await AmExstendedSerial.ReadLineAsync(Port);
                response = response?.TrimEnd('\r', '\n');
                response = response?.TrimStart('\r', '\n');
            }
            writeConsoleLine(response);
        }

        /// <summary>
        /// Whether pos is absolute or relative depends on the last g90 or g91 sent.
        /// </summary>
        private Task runToPos(int pos)
        {
            return executeGCode($"g1 x{pos} f9000");
        }
    }
}
