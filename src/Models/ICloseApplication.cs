/*
 * Declares two platform contracts: an async code scan returning text, and closing the app.
 */
namespace BelbeVo.Models
{
    public interface CodeScanningService
    {        
        System.Threading.Tasks.Task<string> ScanAsync();
    }

    public interface ICloseApplication
    {
        void closeApplication();
    }
}
