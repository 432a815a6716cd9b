/*
 * Reads all of a StreamReader's text as a task. When the base stream is a MemoryStream, ReadToEnd
 * runs on a new task. Any other stream is read in 4096-byte ReadAsync chunks, produced one at a
 * time by an iterator and copied into a MemoryStream. When a read returns no bytes, the collected
 * bytes are decoded into the result.
 */
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace Calnetro.Core.Async
{
	public static class StreamReaderExt
	{
		public static Task<string> ReadToEndAsync(this StreamReader reader)
		{
			var stream = reader.BaseStream;
			
		    if (stream is MemoryStream) {
		        return Task.Factory.StartNew(() => reader.ReadToEnd());
		    }
		
		    var completion = new TaskCompletionSource<string>();
		    var writer = new MemoryStream();
		    var enumerator = EnumerateReadAsync(stream, writer).GetEnumerator();
		    Action nextOperation = null;
		
		    nextOperation = () => {
		       try {
		            if (enumerator.MoveNext()) {
		                // The continuation calls nextOperation again, so the iterator resumes only
		                // after this read has finished.
		                enumerator.Current.ContinueWith(o => nextOperation());
		            } else {
		                // The buffered bytes are decoded here by a fresh reader in the caller's reader's
		                // encoding. Position must be reset before reading.
		                using (var readerCopy = new StreamReader(writer, reader.CurrentEncoding)) {
		                    writer.Position = 0;
		
		                    completion.TrySetResult(readerCopy.ReadToEnd());
		                }
		                enumerator.Dispose();
		            }
					
		        } catch (Exception ex) {
		            completion.TrySetException(ex);
		        }
		    };
		
		    nextOperation();
		    return completion.Task;
		}
		
		private static IEnumerable<Task<int>> EnumerateReadAsync(Stream stream, MemoryStream writer)
		{
		    var buffer = new byte[4096];
		
		    while (true) {
		        var pendingRead = stream.ReadAsync(buffer, 0, buffer.Length);
		        yield return pendingRead;
		
		        // The continuation has already run, so Result does not block here. A faulted read
		        // throws from MoveNext and is passed to the task by the catch.
		        var count = pendingRead.Result;
		        if (count <= 0)
		            yield break;
		
		        writer.Write(buffer, 0, count);
		    }
		}
	}
}
