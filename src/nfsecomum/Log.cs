using System;
using System.IO;

namespace nfsecomum
{
	/// <summary>
	/// O log do integrador: cada linha vai, com data e hora, para integrador.log ao lado do programa.
	/// </summary>
	public static class Log
	{
		private static readonly object trava = new object();

		public static void WriteLine(string linha)
		{
			lock (trava)
				File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "integrador.log"),
					DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + linha + Environment.NewLine);
		}
	}
}
