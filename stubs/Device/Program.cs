// The device: `dotnet run --project stubs/Device -- [--data DIR]`, then one command a line on
// standard input (see Phone.Commands).
using System;

namespace Calnonia.Device
{
	static class Program
	{
		static void Main(string[] args)
		{
			string data = null;
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "--data") data = args[i + 1];
			using (var phone = new Phone(data))
			{
				Console.WriteLine("device: data folder " + phone.DataDir + ", server " + Environment.GetEnvironmentVariable("CALNONIA_API_URL"));
				phone.Start();
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					if (line.Trim() == "") continue;
					Console.WriteLine("$ " + line.Trim());
					string output = phone.Do(line);
					if (output != "") Console.Write(output.EndsWith("\n") ? output : output + "\n");
					if (line.Trim() == "quit") break;
				}
			}
		}
	}
}
