/*
 * Exposes a platform QR scanner resolved once through DependencyService.
 */
using Xamarin.Forms;
using XLabs.Serialization;

namespace com.dallato.app
{
	public class QrService
	{
		public QrService ()
		{
		}

		public static IQrScanner Scanner = DependencyService.Get<IQrScanner> ();
	}
}
