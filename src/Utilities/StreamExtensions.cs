/*
 * Copies a stream in chunks of bufferSize bytes and reports the running total after each write,
 * e.g. three 8192-byte reads report 8192, 16384 and 24576. The loop ends when ReadAsync returns 0.
 * The explicit token checks return quietly without throwing, although the token passed to
 * ReadAsync and WriteAsync may still make those calls throw.
 */
using Cysharp.Threading.Tasks;
using System.IO;
using System.Threading;

namespace BraviLor.Scripts.Utilities
{
    public static class StreamExtensions
    {
        public static async UniTask CopyToAsync(this Stream source, Stream destination, long bufferSize, System.IProgress<long> progress, CancellationToken cancellationToken = default)
        {
            byte[] buffer = new byte[bufferSize];
            long totalBytesRead = 0;
            
            while (await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken) is var bytes and not 0)
            {
                if (cancellationToken.IsCancellationRequested)
                    return;
                
                await destination.WriteAsync(buffer, 0, bytes, cancellationToken);
                
                totalBytesRead += bytes;
                progress.Report(totalBytesRead);
                
                if (cancellationToken.IsCancellationRequested)
                    return;
            }
        }
    }
}
