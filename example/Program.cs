// The host example: plays the app's part. It reads one call a line from standard input, as a JSON
// array ["Class", "method", arg, ...], calls that method of the component's class and prints one
// line a call: a PluginResult2 as its status and value, any other result as JSON, an exception as
// its type and message.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Windows.Foundation;

namespace SoltaLix.Example
{
    public static class Program
    {
        // The last object of each class that a call returned, for the instance calls after it.
        private static readonly Dictionary<Type, object> lastResults = new Dictionary<Type, object>();

        public static void Main()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine(call(line));
                }
            }
        }

        private static string call(string line)
        {
            try
            {
                JArray request = JArray.Parse(line);
                Type type = typeof(PluginResult2).Assembly.GetType("SoltaLix." + (string)request[0], true);
                JToken[] args = request.Skip(2).ToArray();
                MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == (string)request[1] && m.GetParameters().Length == args.Length);
                if (method == null)
                {
                    throw new MissingMethodException(type.Name, (string)request[1] + " with " + args.Length + " arguments");
                }
                object[] parameters = method.GetParameters().Select((p, i) => convert(args[i], p.ParameterType)).ToArray();
                object result = wait(method.Invoke(method.IsStatic ? null : instanceOf(type), parameters));
                if (result != null)
                {
                    lastResults[result.GetType()] = result;
                }
                PluginResult2 pluginResult = result as PluginResult2;
                return pluginResult != null ? pluginResult.statusCode + " " + pluginResult.value
                    : JsonConvert.SerializeObject(result, new StringEnumConverter());
            }
            catch (Exception e)
            {
                while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                return e.GetType().Name + ": " + e.Message;
            }
        }

        // A string parameter takes a JSON object or array as its text.
        private static object convert(JToken arg, Type type)
        {
            if (type == typeof(string) && (arg.Type == JTokenType.Object || arg.Type == JTokenType.Array))
            {
                return arg.ToString(Formatting.None);
            }
            return arg.ToObject(type);
        }

        private static object instanceOf(Type type)
        {
            object last;
            if (lastResults.TryGetValue(type, out last))
            {
                return last;
            }
            MethodInfo factory = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => (m.Name == "getInstance" || m.Name == "getWLConfig") && m.GetParameters().Length == 0);
            return factory != null ? factory.Invoke(null, null) : Activator.CreateInstance(type, true);
        }

        private static object wait(object result)
        {
            Type operation = result?.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IAsyncOperation<>));
            if (operation == null)
            {
                return result;
            }
            Task task = (Task)typeof(WindowsRuntimeSystemExtensions).GetMethod("AsTask")
                .MakeGenericMethod(operation.GetGenericArguments()).Invoke(null, new object[] { result });
            task.Wait();
            return task.GetType().GetProperty("Result").GetValue(task);
        }
    }
}
