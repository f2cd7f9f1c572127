/*
 * Parses strings such as "/P:file.png /RS" into a dictionary of upper-cased keys and values, and
 * writes that dictionary back in the same format. Later entries and merged dictionaries replace
 * existing keys, so merging the command line over a saved config gives the command line
 * precedence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Tumbleweed
  {
  public class CommandLineDictionary : Dictionary<string, string>
    {
    #region Constants
    //
    const string CLP_KEY_SEP = "/";
    const string CLP_VAL_SEP = ":";
    #endregion
    #region Props

    /// <summary>
    /// Skips the first argument, the program path, and joins the rest with spaces.
    /// </summary>
    public static string CommandLineArgs { get { return string.Join(" ", Environment.GetCommandLineArgs().Skip(1)); } }

    #endregion
    #region Funcs
    //
    public CommandLineDictionary() : this(false) { }

    public CommandLineDictionary(bool get_current_command_line) : this(get_current_command_line ? CommandLineArgs : string.Empty) { }

    public CommandLineDictionary(string command_line)
      {
      if(string.IsNullOrEmpty(command_line)) { return; }

      Merge(command_line);
      }
    //
    public static Dictionary<string, string> ParseCommandLine(string command_line, string key_seperator, string value_seperator)
      {
      var ret = new Dictionary<string, string>();

      // Empty input or an empty key separator gives an empty dictionary.
      if(string.IsNullOrEmpty(command_line) || string.IsNullOrEmpty(key_seperator)) { return ret; }
      //
      var ops_have_values = !string.IsNullOrEmpty(value_seperator);
      // Keys are trimmed and upper-cased, so "/p:x" and "/P:x" set the same entry.
      Func<string, string> clean_key = s => s.Trim().ToUpper(); // to consolidate consistancy
      //
      foreach(var c in command_line.Split(new[] { key_seperator }, StringSplitOptions.RemoveEmptyEntries))
        {
        if(ops_have_values)
          {
          var kvp = c.Split(new[] { value_seperator }, StringSplitOptions.None);
          string key = string.Empty, val = string.Empty;
          if(kvp.Length > 0)
            {
            key = clean_key(kvp[0]);
            //
            if(kvp.Length > 1)
              {
              // Pieces after the first separator are joined again, so "/P:C:\a.png" keeps the
              // value "C:\a.png"; surrounding quotes are removed.
              val = string.Join(value_seperator, kvp.Skip(1)).Trim().TrimStart('\"').TrimEnd('\"');
              }
            ret[key] = val;
            }
          }
        else { ret[clean_key(c)] = string.Empty; }
        }
      return ret;
      }

    public void Merge(string command_line) { Merge(ParseCommandLine(command_line, CLP_KEY_SEP, CLP_VAL_SEP)); }
    /// <summary>
    /// Uses the indexer rather than Add, so duplicate keys overwrite instead of throwing.
    /// </summary>
    public void Merge(Dictionary<string, string> command_line_dict) { foreach(var c in command_line_dict) { base[c.Key] = c.Value; } }
    #endregion
    #region To String
    //
    public override string ToString() { return ToString(CLP_KEY_SEP, CLP_VAL_SEP); }

    public string ToString(string key_seperator, string value_seperator)
      {
      var sb = new StringBuilder();
      // ToString() passes the class separators, so its output can be parsed back by the
      // constructor.
      foreach(var kvp in this) { sb.AppendFormat(" {0}{1}{2}{3}", key_seperator, kvp.Key, string.IsNullOrEmpty(kvp.Value) ? string.Empty : value_seperator, kvp.Value); }
      // A key with an empty value is written without a separator, e.g. "/RS".
      return sb.ToString().Trim();
      }
    #endregion
    }
  }
