/*
 * A Pinball MonoBehaviour whose helper, GetArgumentValueFromCommandLine, reads a named value from
 * the process command line.
 */
using System;
using UnityEngine;



namespace Pinball{
    public class BladeCastManager : MonoBehaviour {
        public BladeCastManager () {
        }
        
        protected void Awake () {
        }

        void Update () {
        }

        string GetArgumentValueFromCommandLine (string argumentName) {
            string value = null;
            string commandLine = Environment.CommandLine;
            // Splitting on single spaces ignores quoting, so a quoted argument containing a space
            // ends up in separate tokens.
            string[] arguments = commandLine.Split(new char[] { ' ' });
            foreach (string argument in arguments) {
                // Matches the name anywhere in a token, not only at its start, and returns the
                // text after the first match in the first matching token. Example: looking up
                // -level= in -level=3 gives 3. Returns null when no token contains the name.
                int index = argument.IndexOf(argumentName);
                if (index >= 0) {
                    value = argument.Substring(index + argumentName.Length);
                    break;
                }
            }
            return value;
        }

        void HandlePausingGame () {
        }

        void HandleEndingGame () {
        }

        void HandleController () {
        }

        void HandleUIControls () {
        }

        void TiltControls (string msg) {
        }

        void HandleUIDialog () {
        }

        void callbackFunctionGameMessage (IntPtr token, IntPtr voidPtr) {
        }

        void callbackFunctionPause (IntPtr token, IntPtr voidPtr) {
        }

        void callbackFunctionResume (IntPtr token, IntPtr voidPtr) {
        }
        
        public void callbackFunctionPreQuitting (IntPtr token, IntPtr voidPtr)
        {
            
        }
        
        public void callbackFunctionQuitting (IntPtr token, IntPtr voidPtr)
        {
        }
        
        public void SendBladecastMessage(string msg)
        {
        }
        public void EndOfChapter () {

        }

    }
}
