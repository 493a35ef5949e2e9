// Stand-in for the game's locations (Stardew Valley, which is not served anywhere): a location's
// tile actions and its question box. The methods that mods patch are not inlined, so that a patch
// reaches every call.
using System.Runtime.CompilerServices;
using xTile.Dimensions;

namespace StardewValley
{
    /// <summary>
    /// A map the farmer can be in.
    /// </summary>
    public class GameLocation
    {
        public string Name;
        public string lastQuestionKey;

        public GameLocation(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Runs a tile's Action. The one game action the stand-in knows is "Warp X Y LOCATION".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool performAction(string action, Farmer who, Location tileLocation)
        {
            string[] words = action.Split(' ');
            if (words[0] != "Warp")
                return false;
            Game1.warpFarmer(words[3], int.Parse(words[1]), int.Parse(words[2]), false);
            return true;
        }

        /// <summary>
        /// Asks the player; the stand-in draws no box, and the question waits for answerDialogue.
        /// </summary>
        public void createQuestionDialogue(string question, Response[] answerChoices, string dialogKey)
        {
            lastQuestionKey = dialogKey;
        }

        /// <summary>
        /// The player's answer goes to answerDialogueAction as the first word of the dialog key, an
        /// underscore and the answer's key, with the dialog key's words as its parameters.
        /// </summary>
        public bool answerDialogue(Response answer)
        {
            string[] questionParams = lastQuestionKey.Split(' ');
            return answerDialogueAction(questionParams[0] + "_" + answer.responseKey, questionParams);
        }

        /// <summary>
        /// The stand-in asks none of the game's own questions, so no answer is its own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool answerDialogueAction(string questionAndAnswer, string[] questionParams)
        {
            return false;
        }
    }

    /// <summary>
    /// One answer a question box offers; no box is drawn, so only its key is kept.
    /// </summary>
    public class Response
    {
        public string responseKey;

        public Response(string responseKey, string responseText)
        {
            this.responseKey = responseKey;
        }
    }
}
