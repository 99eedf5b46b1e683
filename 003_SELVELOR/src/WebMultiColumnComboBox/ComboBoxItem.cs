/*
 * Holds one combo box row as a display text, a value and a list of extra column strings, all
 * exposed as plain get/set properties.
 */
using System.Collections.Generic;

namespace WebMultiColumnComboBox
{
    /// <summary>
    /// 数据列
    /// </summary>
    public class ComboBoxItem
    {
        #region 字段

        private string _Text;
        private string _Value;
        /// <summary>
        /// Extra column strings for the row, kept separate from Text and Value.
        /// </summary>
        private List<string> _ItemData;

        #endregion

        #region 属性

        /// <summary>
        /// 文本
        /// </summary>
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
            }
        }

        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public List<string> ItemData
        {
            get
            {
                return _ItemData;
            }
            // The setter stores the list reference as given, so later changes to that list show up
            // here, and null is accepted.
            set
            {
                _ItemData = value;
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// Starts with empty strings and an empty list, so a new item never returns null until a
        /// setter stores one.
        /// </summary>
        public ComboBoxItem()
        {
            this._Text = "";
            this._Value = "";
            this._ItemData = new List<string>();
        }

        #endregion
    }
}
