// Stand-in for the phone: runs DoubleTap (`resume`: as after tombstoning), plays the typed gestures and
// prints the screen whenever it changes; end of input closes the app.
using System;
using System.Threading;
using WindowsPhone;

var phone = new Phone();
phone.Changed += Console.WriteLine;
new Thread(() =>
{
    for (string line; (line = Console.ReadLine()) != null;)
    {
        if (line == "tap" || line == "doubletap")
            phone.Tap(line == "doubletap");
        else if (line == "lock" || line == "unlock")
            phone.Cover(line == "lock");
    }
    phone.Close();
}) { IsBackground = true }.Start();
phone.Run(() => new DoubleTap.App(), args.Length > 0 && args[0] == "resume");
