/*
 * Bridges a native driver that reports pose samples through a Cdecl callback, each with a
 * timestamp, an id, a position and a quaternion, and re-raises every sample as a managed static
 * event. Connect hands the private callback to native code, and subscribers listen on
 * OnDataReceived.
 */
using System.Runtime.InteropServices;

namespace MiviVia {
    public static class Evvolia {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void EvvoliaCPPDriver_Callback(int timestamp, int uid, float posX, float posY, float posZ,
            float quatX, float quatY, float quatZ, float quatW);

        public delegate void EvvoliaEventHandler(int timestamp, int uid, float posX, float posY, float posZ, float quatX,
            float quatY, float quatZ, float quatW);
        public static event EvvoliaEventHandler OnDataReceived;

        /// <summary>
        /// Holds the delegate given to native code, so it cannot be garbage collected while the
        /// driver may still call it.
        /// </summary>
        private static EvvoliaCPPDriver_Callback callback = null;
        
        [DllImport("Evvolia_CPP_Driver.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool connect(EvvoliaCPPDriver_Callback callback);
        
        [DllImport("Evvolia_CPP_Driver.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void disconnect();
        
        [DllImport("Evvolia_CPP_Driver.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool isRunning();

        public static bool IsRunning => isRunning();

        public static bool Connect() {
            callback = OnDataReceivedCallback;
            return connect(callback);
        }

        public static void Disconnect() {
            disconnect();
        }

        private static void OnDataReceivedCallback(int timestamp, int uid, float posX, float posY, float posZ, float quatX, float quatY, float quatZ, float quatW) {
            // With no subscribers the sample is dropped, and handlers run on whichever thread the
            // native driver calls from.
            OnDataReceived?.Invoke(timestamp, uid, posX, posY, posZ, quatX, quatY, quatZ, quatW);
        }
    }
}
