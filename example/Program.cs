/*
 * Loads the configuration, appends a prompted start URL to the job list and saves it unless the
 * answer is empty, then prints each job beside its filename form.
 */
using System;
using FenleLin.Helper;

class Program
{
    static void Main()
    {
        // config.xml sits beside the program
        Config.Load_Config();

        string url = Tools.ShowInputMessageBox("Start URL:", "Add job", "");
        if (url != "")
        {
            Config.JobList.Add(url);
            Config.Save_Config();
        }

        foreach (string job in Config.JobList)
            Console.WriteLine(job + "  " + Tools.formatFilename(job));
    }
}
