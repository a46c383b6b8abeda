/*
 * Purges a range of events, by event id, from each channel the realm returns for a given channel
 * name, with an optional filter. Main creates the one instance kept in the static mySelf, fills
 * the fields from the command-line arguments, turns the realm name into connection details and
 * passes them to doit. doit opens the session, resolves each returned channel and purges it. Most
 * client failures print advice and a stack trace and exit with status 1. Otherwise the session is
 * closed and the factory shut down.
 */
using System;
using com.lanritro.nirvana.client;

namespace com.lanritro.nirvana.apps
{
    /// <summary>
    /// Purge events sample
    /// This sample demonstrates how to purge all events between a given eId range with or without a filter. It also
    /// is a simple application that can be used to purge events on your channel.
    /// </summary>
    public class purgeevents : nSampleApp
    {
        private String channel;
        /// <summary>
        /// Static, so the static Main can read it right after processArgs sets it. Main then passes
        /// it to parseRealmProperties.
        /// </summary>
        private static String RNAME;
        private long starteid;
        /// <summary>
        /// The -1 never reaches a purge call, because both accepted argument counts overwrite
        /// endeid before doit runs.
        /// </summary>
        private long endeid = -1;
        /// <summary>
        /// With four arguments this stays null, which sends doit down the unfiltered purge branch.
        /// </summary>
        private String filter;
        /// <summary>
        /// Holds the instance Main creates, so within doit mySelf and this are the same object.
        /// </summary>
        private static purgeevents mySelf;

        //--------------------------------------------------------------
        public purgeevents(){}

        //--------------------------------------------------------------
        private  void doit(String[] realmDetails)
        {
            // This call sits outside the try, so none of the catch clauses below handle exceptions
            // thrown while the session is built.
            mySelf.constructSession(realmDetails);
            try
            {
                //Get All channels we are about to clear
                nChannelAttributes[] results = mySession.getChannels(channel);
                // Each channel returned is purged in turn. An empty result skips the loop and goes
                // straight to closing the session.
                for (int ctr = 0; ctr < results.Length; ctr++)
                {
                    //Get nChannel object for each channel
                    nChannel thisChannel = mySession.findChannel(results[ctr]);
                    //Purge all events in range with or without the specified filter
                    if (!String.IsNullOrEmpty(filter))
                    {
                        // IsNullOrEmpty sends both a missing and an empty fifth argument to the
                        // unfiltered overload, so "" behaves the same as leaving out the filter.
                        thisChannel.purgeEvents(starteid, endeid, filter);
                    }
                    else
                    {
                        thisChannel.purgeEvents(starteid, endeid);
                    }
                    // This line prints only after the purge on that channel returns. If an
                    // exception leaves the loop partway, earlier channels stay purged and later
                    // ones are not touched.
                    Console.WriteLine("Purged all events between " + starteid + " and " + endeid + " on " + results[ctr].getFullName());
                }
            }
            catch (nSessionPausedException spe)
            {
                Console.WriteLine("The session has been paused, so the requested operation was not carried out.");
                Console.WriteLine("Please resume the session and try again.");
                Console.WriteLine(spe.StackTrace);
                System.Environment.Exit(1);
            }
            catch (nIllegalArgumentException iae)
            {
                // This handler prints the stack trace and then falls through to close the session,
                // so the process does not exit with status 1.
                Console.WriteLine("Failed due to the following Illegal Argument exception ");
                Console.WriteLine(iae.StackTrace);
            }
            catch (nIllegalChannelMode icm)
            {
                Console.WriteLine("The requested channel is a queue and cannot be accessed like a channel");
                Console.WriteLine("Use the queue API's instead");
                Console.WriteLine(icm.StackTrace);
                System.Environment.Exit(1);
            }
            catch(nChannelNotFoundException chnf)
            {
                Console.WriteLine("The channel specified could not be found.");
                Console.WriteLine("Please ensure that the channel exists in the REALM you connect to.");
                Console.WriteLine(chnf.StackTrace);
                System.Environment.Exit(1);
            }
            catch(nSecurityException se)
            {
                Console.WriteLine("Unsufficient permissions for the requested operation.");
                Console.WriteLine("Please check the ACL settings on the server.");
                Console.WriteLine(se.StackTrace);
                System.Environment.Exit(1);
            }
            catch(nSessionNotConnectedException snc)
            {
                Console.WriteLine("The session object used is not physically connected to the Nirvana realm.");
                Console.WriteLine("Please ensure the realm is up and check your RNAME value.");
                Console.WriteLine(snc.StackTrace);
                System.Environment.Exit(1);
            }
            catch(nUnexpectedResponseException ure)
            {
                Console.WriteLine("The Nirvana REALM has returned an unexpected response.");
                Console.WriteLine("Please ensure the Nirvana REALM and client API used are compatible.");
                Console.WriteLine(ure.StackTrace);
                System.Environment.Exit(1);
            }
            catch(nUnknownRemoteRealmException urre)
            {
                Console.WriteLine("The channel specified resided in a remote realm which could not be found.");
                Console.WriteLine("Please ensure the channel name specified is correct.");
                Console.WriteLine(urre.StackTrace);
                System.Environment.Exit(1);
            }
            catch(nRequestTimedOutException rto)
            {
                Console.WriteLine("The requested operation has timed out waiting for a response from the REALM.");
                Console.WriteLine("If this is a very busy REALM ask your administrator to increase the client timeout values.");
                Console.WriteLine(rto.StackTrace);
                System.Environment.Exit(1);
            }
            catch(nBaseClientException bce)
            {
                // Catch clauses are tested in order, so this one only sees client exceptions that
                // none of the more specific handlers above matched.
                Console.WriteLine("The requested operation has generated an exception.");
                Console.WriteLine(bce.StackTrace);
                System.Environment.Exit(1);
            }
            // This is reached after a full success or after the illegal-argument handler. Any
            // exception from close is swallowed so that shutdown on the next line still runs.
            try
            {
                nSessionFactory.close(mySession);
            }
            catch(Exception)
            {
            }
            // Shutdown runs after close, once per run, just before Main returns.
            nSessionFactory.shutdown();
        }

        //--------------------------------------------------------------
        protected override void processArgs(String[] args)
        {
            // Fewer than four or more than five arguments prints the usage text and exits with
            // status 1 before any connection is made.
            if (args.Length < 4 || args.Length > 5)
            {
                Usage();
                System.Environment.Exit(1);
            }
            // The two cases differ only in that case 5 also reads the filter. Earlier checks
            // already rule out any other length.
            switch (args.Length)
            {
                case 4:
                    RNAME = args[0];
                    channel = args[1];
                    // Convert.ToInt64 throws FormatException for text such as "abc" and
                    // OverflowException for values outside the long range. Neither is caught here,
                    // so the process ends before connecting. No check is made that start is not
                    // above end.
                    starteid = Convert.ToInt64(args[2]);
                    endeid = Convert.ToInt64(args[3]);
                    break;
                case 5:
                    RNAME = args[0];
                    channel = args[1];
                    starteid = Convert.ToInt64(args[2]);
                    endeid = Convert.ToInt64(args[3]);
                    // The filter string is passed to the purge call exactly as typed.
                    filter = args[4];
                    break;
            }
        }

        //--------------------------------------------------------------
        public static void Main(String[] args)
        {
            mySelf = new purgeevents();
            mySelf.processArgs(args);
            // This step needs processArgs to have run first, because RNAME is unset until then.
            String[] realmDetails = nSampleApp.parseRealmProperties(RNAME);
            mySelf.doit(realmDetails);
        }

        //--------------------------------------------------------------
        private static void Usage()
        {
            // Usage only writes the text. The caller in processArgs does the exit.
            Console.WriteLine("Usage ...\n");
            Console.WriteLine("purgeevents <rname> <channel name> <start eid> <end eid> [filter]\n");
            Console.WriteLine("<Required Arguments> \n");
            Console.WriteLine("<rname> - The realm to retrieve channels from");
            Console.WriteLine("<channel name> - Channel name parameter for the channel to be purged");
            Console.WriteLine("<start eid> - The start eid of the range of events to be purged");
            Console.WriteLine("<end eid> - The end eid of the range of events to be purged");
            Console.WriteLine("[Optional Arguments] \n");
            Console.WriteLine("[filter] - The filter string to use for the purge");
        }
    }
}
