/*
 * Turns the broker's command line into a HostCommand. The first argument picks the command without
 * regard to letter case. The remaining arguments go unchanged to that command's constructor, which
 * does its own checking. An unknown or missing command name gives a UsageCommand. Each call to
 * Process builds a new command object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ATFRevitBroker.Commands;

namespace ATFRevitBroker
{
  /// <summary>
  /// This class is responsible for parsing the arguments (commands) provided to the Broker.
  /// </summary>
  internal sealed class CommandLineProcessor
  {
    public CommandLineProcessor(string[] args)
    {
      // With no arguments, both Command and Args stay null. Process then falls to the default
      // case, and UsageCommand receives a null list.
      if (args.Length == 0)
      {
        // we don't set Command and Args in this case...
      }
      else
      {
        // For example, "Open a.rvt" gives Command "open" and Args ["a.rvt"]. Only the command name
        // is lowercased, never its arguments.
        Command = args[0].ToLowerInvariant(); // we don't want to be case sensitive with command names
        if (args.Length > 1)
          Args = args.Skip(1).ToList();
        else
          Args = new List<string>(); // and avoid null checks below
      }
    }

    #region Private Properties
    private List<string> Args { get; }
    private string Command { get; }
    #endregion

    #region Public Methods
    /// <summary>
    /// The chosen command's constructor checks its arguments and throws when they are wrong, so bad
    /// input surfaces from this call. Main catches and reports it.
    /// </summary>
    public HostCommand Process()
    {
      switch (Command)
      {
        case "init":
          return new RceInitHostCommand(Args);

        case "open":
          return new OpenRvtHostCommand(Args);

        case "save":
          return new SaveRvtHostCommand(Args);

        case "create3dview":
          return new Create3dViewHostCommand(Args);

        case "views":
          return new Available3DViewsCommand(Args);

        case "image":
          return new ImageHostCommand(Args);

        case "translate":
          return new TranslateHostCommand(Args);

        case "incrementaltranslate":
          return new IncrementalTranslateHostCommand(Args);

        case "close":
          return new CloseRvtHostCommand(Args);

        case "info":
          return new InfoCommand(Args);

        case "references":
          return new GetReferencesCommand(Args);

        case "viewinfo":
          return new ViewInfoHostCommand(Args);

        case "excludecategories":
          return new ExcludeCategoriesCommand(Args);

        case "shutdown":
          return new ShutdownHostCommand(Args);

        case "creatervt":
          return new CreateRvtHostCommand(Args);

        case "updatervt":
          return new UpdateRvtHostCommand(Args);

        case "createrfa":
          return new CreateRfaHostCommand(Args);

        case "version":
          return new VersionHostCommand(Args);

        case "gettranslationinfo":
          return new GetTranslationInfoCommand(Args);

        case "getcoordinates":
          return new CoordinatesCommand(Args);

        case "getparameters":
          return new ParametersCommand(Args);

        case "createifc":
          return new CreateIfcHostCommand(Args);

        default:
          return new UsageCommand(Args);
      }
    }

    /// <summary>
    /// Returns only the arguments after the command name, joined by single spaces.
    /// </summary>
    public override string ToString()
    {
      return string.Join(" ", Args);
    }
    #endregion
  }
}
