// Device stand-in for the Scandit barcode picker (a licensed camera scanner no registry here serves):
// the camera is played by See(text), which the host's `scan TEXT` calls with what the camera sees.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Scandit.BarcodePicker.Unified.Abstractions;

namespace Scandit.BarcodePicker.Unified.Abstractions
{
    public enum CameraPosition
    {
        WorldFacing,
        UserFacing
    }

    public enum Symbology
    {
        Qr
    }

    public class ScanSettings
    {
        readonly HashSet<Symbology> _enabled = new HashSet<Symbology>();

        public CameraPosition CameraPositionPreference { get; set; }

        public void EnableSymbology(Symbology symbology, bool enabled)
        {
            if (enabled)
            {
                _enabled.Add(symbology);
            }
            else
            {
                _enabled.Remove(symbology);
            }
        }

        public bool IsSymbologyEnabled(Symbology symbology)
        {
            return _enabled.Contains(symbology);
        }
    }

    public class Barcode
    {
        public string Data { get; set; }
    }

    public class ScanSession
    {
        readonly Action _stop;

        public ScanSession(IList<Barcode> codes, Action stop)
        {
            NewlyRecognizedCodes = codes;
            _stop = stop;
        }

        public IList<Barcode> NewlyRecognizedCodes { get; }

        public void StopScanning()
        {
            _stop();
        }
    }
}

namespace Scandit.BarcodePicker.Unified
{
    public class BarcodePicker
    {
        ScanSettings _settings = new ScanSettings();

        public bool IsScanning { get; private set; }

        public event Action<ScanSession> DidScan;

        public ScanSettings GetDefaultScanSettings()
        {
            return new ScanSettings();
        }

        public Task ApplySettingsAsync(ScanSettings settings)
        {
            _settings = settings;
            return Task.CompletedTask;
        }

        /// <summary>
        /// showUi is ignored and no camera view opens: starting only sets IsScanning, so codes
        /// arrive only when See is called. The Scandit picker opens its camera interface when
        /// showUi is true.
        /// </summary>
        public Task StartScanningAsync(bool showUi = true)
        {
            IsScanning = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// What the camera sees: while scanning with QR on, the picker raises DidScan with that one code.
        /// </summary>
        public bool See(string text)
        {
            if (!IsScanning || !_settings.IsSymbologyEnabled(Symbology.Qr))
            {
                return false;
            }
            DidScan?.Invoke(new ScanSession(new List<Barcode> { new Barcode { Data = text } }, () => IsScanning = false));
            return true;
        }
    }

    public static class ScanditService
    {
        public static BarcodePicker BarcodePicker { get; } = new BarcodePicker();
    }
}
