// The log (log4net) is set up from the program's configuration file, its file in the folder of the logPath property.
[assembly: log4net.Config.XmlConfigurator]
