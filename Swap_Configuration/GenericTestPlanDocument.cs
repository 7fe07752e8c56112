/*
 * Serializable test plan document holding one root TreeNode, with an overridable hook for building
 * a plan.
 */
using System;
using System.Windows.Forms;

namespace Swap_Configuration
{
    [Serializable]
    public class GenericTestPlanDocument
    {
        private TreeNode _treeNodes = new TreeNode();

        public TreeNode TreeNodes
        {
            get 
            {
                return _treeNodes; 
            }
        }

        /// <summary>
        /// The base version builds nothing and returns 0.
        /// </summary>
        public virtual int createNewTestPlan()
        {
            return 0;
        }
    }
}
