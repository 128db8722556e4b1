/*
 * Holds one customized character entry (index, validity flag, character string and byte matrix) as
 * a ParameterConfig tied to a Uri. Clone builds a new instance with its own copy of the matrix
 * array and then calls CopyConfigTo for the base state. CloneConfigFrom overwrites this instance
 * in place from another one and raises a property-change notification after each field. EqualsTo
 * compares the four fields, checking the matrix byte by byte.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class CustomizedCharacterConfig : ParameterConfig
    {
        public int Index { get; set; }
        public bool IsValid { get; set; }
        public string Character { get; set; }
        public byte[] MatrixBytes { get; set; }

        public CustomizedCharacterConfig(Uri uri)
            : base(uri)
        {
        }

        public override ParameterConfig Clone()
        {
            var config = new CustomizedCharacterConfig(Uri);
            config.Index = Index;
            config.IsValid = IsValid;
            config.Character = Character;
            // MatrixBytes must be non-null here. A new array is allocated so that later edits to
            // the clone's matrix do not reach the source.
            config.MatrixBytes = new byte[MatrixBytes.Length];
            Array.Copy(MatrixBytes, config.MatrixBytes, MatrixBytes.Length);
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            // Base state is copied first, even when the source is not a CustomizedCharacterConfig.
            // In that case only the base part changes.
            base.CloneConfigFrom(sourceConfig);
            var cConfig = sourceConfig as CustomizedCharacterConfig;
            if (cConfig != null)
            {
                Index = cConfig.Index;
                NotifyPropertyChanged("Index");
                IsValid = cConfig.IsValid;
                NotifyPropertyChanged("IsValid");
                Character = cConfig.Character;
                NotifyPropertyChanged("Character");
                MatrixBytes = new byte[cConfig.MatrixBytes.Length];
                Array.Copy(cConfig.MatrixBytes, MatrixBytes, cConfig.MatrixBytes.Length);
                NotifyPropertyChanged("MatrixBytes");
            }
        }

        public override bool EqualsTo(object obj)
        {
            var cc = obj as CustomizedCharacterConfig;
            if (cc != null)
            {
                if (cc.Index != Index)
                {
                    return false;
                }
                if (cc.IsValid != IsValid)
                {
                    return false;
                }
                // String != compares by value, so two null Characters count as equal.
                if (cc.Character != Character)
                {
                    return false;
                }
                // The length check lets the loop index both arrays safely. For example, lengths 8
                // and 7 return false here without reading any bytes.
                if (cc.MatrixBytes.Length != MatrixBytes.Length)
                {
                    return false;
                }
                for (var i = 0; i < cc.MatrixBytes.Length; i++)
                {
                    if (cc.MatrixBytes[i] != MatrixBytes[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            // Null or any other type is never equal.
            return false;
        }
    }
}
