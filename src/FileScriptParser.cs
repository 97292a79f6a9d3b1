using System;
using System.IO;
using System.Xml.Serialization;

namespace IxbeZo
{
    /// <summary>
    /// 配置文件(.pfd): the parameter set and the log flag, written and read as XML.
    /// </summary>
    public class FileScriptParser
    {
        // 保存/打开的参数集
        public ParamStructureDef m_sMotorParamCfg = new ParamStructureDef();
        // 日志使能 0/1
        public byte m_byLogEn;

        // 保存配置, 0 = 成功
        public int SaveConfig(string strFilePath)
        {
            try
            {
                using (FileStream fs = new FileStream(strFilePath, FileMode.Create, FileAccess.Write))
                    new XmlSerializer(typeof(FileScriptParser)).Serialize(fs, this);
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        // 打开配置, 0 = 成功; on failure the held values stay as they were.
        public int OpenConfig(string strFilePath)
        {
            try
            {
                FileScriptParser fileCfg;
                using (FileStream fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read))
                    fileCfg = (FileScriptParser)new XmlSerializer(typeof(FileScriptParser)).Deserialize(fs);
                m_sMotorParamCfg = fileCfg.m_sMotorParamCfg;
                m_byLogEn = fileCfg.m_byLogEn;
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }
    }
}
