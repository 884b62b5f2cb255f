/*
 * Static logging entry points, where the object overload renders its argument as JSON text before
 * forwarding it.
 */
using XLabs.Ioc;
using XLabs.Serialization;

namespace com.dallato.app
{
	public static class Logger
	{
		public static void Debug(string msg)	{
			
		}

		public static void Debug(object obj)
		{
			var jser = Resolver.Resolve<IJsonSerializer> ();
			// Null is sent on as the literal text NULL.
			if (obj != null)
				Debug (jser.Serialize (obj));
			else
				Debug ("NULL");
		}
		public static void Error(string function,string msg)		{
			try{
			}catch{
			}
		}

		public static void Warrn(string msg)		{
			
		}

		public static void Info(string msg)		{
			
		}
	}
}
