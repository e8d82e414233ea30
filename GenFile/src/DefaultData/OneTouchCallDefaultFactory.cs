/*
 * Provides one shared instance that exposes a list of five block ids and a count of 5. Its
 * SetBlockData returns a new DBBlock filled by CopyBlock, or null when given null. Unlike the MPT
 * factory, it sets no param defaults on the copy.
 */
using System.Collections.Generic;
using DBService.DBData;

namespace GenFile.DefaultData
{
    internal class OneTouchCallDefaultFactory
    {
        /// <summary>
        /// These five ids go into BlockIds in the order listed here.
        /// </summary>
        private const int _convOneTouchCallBlockId = 807;
        private const int _trunkingOneTouchCallBlockId = 808;
        private const int _MPTOneTouchCallBlockId = 809;
        private const int _lorbenoOneTouchCallBlockId = 810;
        private const int _XPTOneTouchCallBlockId = 863;
        private static OneTouchCallDefaultFactory _instance;

        internal static OneTouchCallDefaultFactory Instance()
        {
            if (_instance == null)
            {
                _instance = new OneTouchCallDefaultFactory();
            }
            return _instance;
        }

        /// <summary>
        /// This count is set to 5 both here and again in the constructor.
        /// </summary>
        public int DefaultCount = 5;
        public List<int> BlockIds = new List<int>();

        private OneTouchCallDefaultFactory()
        {
            DefaultCount = 5;
            BlockIds = new List<int>
                {
                    _convOneTouchCallBlockId,
                    _trunkingOneTouchCallBlockId,
                    _MPTOneTouchCallBlockId,
                    _lorbenoOneTouchCallBlockId,
                    _XPTOneTouchCallBlockId
            };
        }
        /// <summary>
        /// Returns the copy with no changes applied; a null input gives null.
        /// </summary>
        internal DBBlock SetBlockData(DBBlock dbBlock)
        {
            if (dbBlock == null)
            {
                return null;
            }

            var _currentBlock = new DBBlock();
            _currentBlock.CopyBlock(dbBlock);

            return _currentBlock;
        }
    }
}
