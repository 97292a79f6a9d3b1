/*
 * Carries values from an event raiser to its handlers. It holds either a special register
 * configuration or a name, place and age. Each set is filled by its own constructor, and every
 * value can still be read or replaced through its property afterwards.
 */
using System;

namespace IxbeZo
{
    public class PassValuesEventArgs : EventArgs
    {
        // 对象生成
        public PassValuesEventArgs()
        { }
        // 对象生成,且参数赋值（类似构造函数重载）
        public PassValuesEventArgs(ParamStructureDef.S_SpecialRegCfg sSpecialRegCfg)
        {
            this.m_sPassSpecialRegCfg = sSpecialRegCfg;
        }
        // 对象生成,且参数赋值（类似构造函数重载）
        public PassValuesEventArgs(string refName, string refPlace, int refAge)
        {
            // This constructor leaves SpecialParamCfg at its type's default.
            this._name = refName;
            this._place = refPlace;
            this._age = refAge;
        }

        // 特殊寄存器参数
        private ParamStructureDef.S_SpecialRegCfg m_sPassSpecialRegCfg; // 特殊寄存器结构体
        /// <summary>
        /// The other constructors never assign this, so handlers get the default unless the setter
        /// is used.
        /// </summary>
        public ParamStructureDef.S_SpecialRegCfg SpecialParamCfg
        {
            get { return this.m_sPassSpecialRegCfg; }
            set { this.m_sPassSpecialRegCfg = value; }
        }

        // 字符串类型参数和赋值/读取函数
        private string _name;
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        // 字符串类型参数和赋值/读取函数
        private string _place;
        public string Place
        {
            get { return this._place; }
            set { this._place = value; }
        }

        // 整形参数和赋值/读取函数
        private int _age;
        /// <summary>
        /// Age stays 0 unless the three-argument constructor or the setter assigns it.
        /// </summary>
        public int Age
        {
            get { return this._age; }
            set { this._age = value; }
        }
    }
}
