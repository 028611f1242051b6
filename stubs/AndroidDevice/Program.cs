// Stand-in of the phone: starts the app, prints each screen, and reads typed lines until the end of input.
using System;
using System.Reflection;

var device = new Stubs.Device(Console.Out);
device.Start(Assembly.Load("ResearchMobile.Droid"));
string line;
while (device.Running && (line = Console.ReadLine()) != null)
    device.Do(line.Trim());
device.Sleep();
