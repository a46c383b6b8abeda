using System;
using com.lanritro.nirvana.client;

namespace com.lanritro.nirvana.apps
{
    /// <summary>
    /// Base class of the sample applications
    /// It reads the realm addresses given as RNAME and holds the session made of them.
    /// </summary>
    public abstract class nSampleApp
    {
        protected nSession mySession;

        //--------------------------------------------------------------
        protected abstract void processArgs(String[] args);

        //--------------------------------------------------------------
        protected static String[] parseRealmProperties(String rname)
        {
            //RNAME may list several realms separated by commas
            return rname.Split(',');
        }

        //--------------------------------------------------------------
        protected void constructSession(String[] realmDetails)
        {
            try
            {
                nSessionAttributes nsa = new nSessionAttributes(realmDetails);
                mySession = nSessionFactory.create(nsa);
                mySession.init();
            }
            catch (Exception ex)
            {
                // The caller makes the session outside its own try, so a failure ends the process here.
                Console.WriteLine("Unable to connect to the realm: " + ex.Message);
                Console.WriteLine("Please ensure the realm is up and check your RNAME value.");
                System.Environment.Exit(1);
            }
        }
    }
}
