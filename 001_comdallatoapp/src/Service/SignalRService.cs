/*
 * Opens a SignalR connection to the given URL, logs connection events, and calls a
 * progress-reporting method on a hub named chatHub, writing trace output to the supplied writer.
 * RunAsync wraps the run, logs any exception to the writer and rethrows it to the caller.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Microsoft.AspNet.SignalR.Client;

namespace com.dallato.app.Service
{
	public class SignalRService
	{
		private TextWriter _traceWriter;
		/// <summary>
		/// Replaced by a new connection on every RunDemo call.
		/// </summary>
		public HubConnection HubConnection;
		public SignalRService(TextWriter traceWriter)
		{
			_traceWriter = traceWriter;
		}

		public async Task RunAsync(string url)
		{
			try
			{
				await RunDemo(url);
			}
			catch (HttpClientException e)
			{
				_traceWriter.WriteLine("HttpClientException: {0}", e.Response);
				throw;
			}
			catch (Exception e)
			{
				_traceWriter.WriteLine("Exception: {0}", e);
				throw;
			}
		}

		private async Task RunDemo(string url)
		{

			HubConnection = new HubConnection(url);
			HubConnection.TraceWriter = _traceWriter;

			HubConnection.Closed += () => {
				Logger.Debug("Closed");
			};

			HubConnection.Received += (string data) => {
				Logger.Debug("Received:"+data);
			};

			HubConnection.Reconnecting += () => {
				Logger.Debug("Reconnecting");
			};

			HubConnection.Reconnected += () => {
				Logger.Debug("Reconnected");
			};

			HubConnection.StateChanged += (obj) => {
				Logger.Debug(obj);
			};

			IHubProxy hubProxy = HubConnection.CreateHubProxy("chatHub");

			// The proxy and its handler are set up before Start because the SignalR client sends
			// its hub list when the connection starts.
			hubProxy.On<string, string>("broadcastMessage", (name, message) => {
				HubConnection.TraceWriter.WriteLine(name + ":" + message);
			});

			await HubConnection.Start();

			HubConnection.TraceWriter.WriteLine("transport.Name={0}", HubConnection.Transport.Name);

			HubConnection.TraceWriter.WriteLine("Invoking long running hub method with progress...");
			// Each progress value reported by the hub is written as a percentage line, and the
			// final string result is written once the call completes.
			var jobResult = await hubProxy.Invoke<string, int>("ReportProgress",
				(percent) => { 
					
					HubConnection.TraceWriter.WriteLine("{0}% complete", percent);
				},
				"Long running job");

			HubConnection.TraceWriter.WriteLine("{0}", jobResult);
		}
	}
}
