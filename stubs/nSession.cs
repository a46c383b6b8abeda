// Stand-in for the realm client library and the realm server, which can't be had.
// The realm at nsp://HOST:PORT is the text file HOST_PORT.realm in the working directory:
// a line [name] starts a channel, each line under it is one event: its eid, then its properties as key=value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace com.lanritro.nirvana.client
{
    public class nSessionAttributes
    {
        internal readonly Uri[] realms;

        public nSessionAttributes(String[] realms)
        {
            this.realms = realms.Select(realm => Uri.TryCreate(realm, UriKind.Absolute, out Uri uri) && uri.Host.Length > 0
                ? uri : throw new nIllegalArgumentException("Not a realm address: " + realm)).ToArray();
        }
    }

    public static class nSessionFactory
    {
        private static readonly List<nSession> sessions = new List<nSession>();

        public static nSession create(nSessionAttributes attributes)
        {
            nSession session = new nSession(attributes);
            sessions.Add(session);
            return session;
        }

        public static void close(nSession session)
        {
            session.realmFile = null;
        }

        public static void shutdown()
        {
            sessions.ForEach(close);
            sessions.Clear();
        }
    }

    public class nSession
    {
        private readonly nSessionAttributes attributes;
        // The realm file this session is connected to; null before init and after close.
        internal String realmFile;

        internal nSession(nSessionAttributes attributes)
        {
            this.attributes = attributes;
        }

        public void init()
        {
            realmFile = attributes.realms.Select(uri => uri.Host + "_" + uri.Port + ".realm").FirstOrDefault(File.Exists)
                ?? throw new nSessionNotConnectedException("No realm found at " + String.Join(",", attributes.realms.Select(uri => uri.ToString())));
        }

        public nChannelAttributes[] getChannels(String name)
        {
            return channelNames().Where(found => found == name || found.StartsWith(name + "/"))
                .Select(found => new nChannelAttributes(found)).ToArray();
        }

        public nChannel findChannel(nChannelAttributes attributes)
        {
            if (!channelNames().Contains(attributes.getFullName()))
            {
                throw new nChannelNotFoundException("No channel " + attributes.getFullName());
            }
            return new nChannel(this, attributes.getFullName());
        }

        // The file's lines, split on '\n' alone so that joining them again gives back the file as it was.
        internal String[] readLines()
        {
            return File.ReadAllText(realmFile ?? throw new nSessionNotConnectedException("The session is not connected")).Split('\n');
        }

        private IEnumerable<String> channelNames()
        {
            return readLines().Select(channelName).Where(found => found != null);
        }

        // The channel that a line starts, or null for an event line.
        internal static String channelName(String line)
        {
            line = line.Trim();
            return line.StartsWith("[") && line.EndsWith("]") ? line.Substring(1, line.Length - 2) : null;
        }
    }

    public class nChannelAttributes
    {
        private readonly String fullName;

        internal nChannelAttributes(String fullName)
        {
            this.fullName = fullName;
        }

        public String getFullName()
        {
            return fullName;
        }
    }

    public class nChannel
    {
        private static readonly String comparison = @"(?<property>\w+)\s*(?<op><>|<=|>=|=|<|>)\s*(?<value>'[^']*'|[^'\s]+)";
        private static readonly Regex filterSyntax = new Regex(@"^\s*" + comparison + @"(?:\s+AND\s+" + comparison + @")*\s*$", RegexOptions.IgnoreCase);
        private readonly nSession session;
        private readonly String name;

        internal nChannel(nSession session, String name)
        {
            this.session = session;
            this.name = name;
        }

        public void purgeEvents(long start, long end)
        {
            purge(start, end, properties => true);
        }

        public void purgeEvents(long start, long end, String filter)
        {
            Match match = filterSyntax.Match(filter);
            if (!match.Success)
            {
                throw new nIllegalArgumentException("Filter does not parse: " + filter);
            }
            Group property = match.Groups["property"], op = match.Groups["op"], value = match.Groups["value"];
            purge(start, end, properties => Enumerable.Range(0, property.Captures.Count).All(i =>
                properties.TryGetValue(property.Captures[i].Value, out String found)
                && compares(found, op.Captures[i].Value, value.Captures[i].Value.Trim('\''))));
        }

        private static bool compares(String left, String op, String right)
        {
            int order = Double.TryParse(left, NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
                && Double.TryParse(right, NumberStyles.Float, CultureInfo.InvariantCulture, out double y)
                ? x.CompareTo(y) : String.CompareOrdinal(left, right);
            switch (op)
            {
                case "=": return order == 0;
                case "<>": return order != 0;
                case "<": return order < 0;
                case ">": return order > 0;
                case "<=": return order <= 0;
                default: return order >= 0;
            }
        }

        // Removes this channel's events with start <= eid <= end that the filter selects, and keeps every other line.
        private void purge(long start, long end, Func<Dictionary<String, String>, bool> selects)
        {
            List<String> kept = new List<String>();
            String current = null;
            foreach (String line in session.readLines())
            {
                String channel = nSession.channelName(line);
                if (channel != null)
                {
                    current = channel;
                }
                else if (current == name && purged(line, start, end, selects))
                {
                    continue;
                }
                kept.Add(line);
            }
            File.WriteAllText(session.realmFile, String.Join("\n", kept));
        }

        private static bool purged(String line, long start, long end, Func<Dictionary<String, String>, bool> selects)
        {
            String[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !Int64.TryParse(words[0], out long eid) || eid < start || eid > end)
            {
                return false;
            }
            Dictionary<String, String> properties = new Dictionary<String, String>();
            foreach (String word in words.Skip(1))
            {
                int equals = word.IndexOf('=');
                if (equals > 0)
                {
                    properties[word.Substring(0, equals)] = word.Substring(equals + 1);
                }
            }
            return selects(properties);
        }
    }
}
