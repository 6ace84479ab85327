/*
 * One log entry whose public fields Win8Logger2 serializes to JSON; every one of the logger's
 * calls passes null metadata.
 */
namespace SoltaLix
{
internal class LoggerObject
    {
public string timestamp;
public string level;
public string package;
public string msg;
public System.Collections.Generic.IDictionary<string, object> metadata;

public LoggerObject(string time, string level, string package, string msg, System.Collections.Generic.IDictionary<string, object> meta)
{
this.timestamp = time;
this.level = level;
this.package = package;
this.msg = msg;
this.metadata = meta;
}
    }
    }
