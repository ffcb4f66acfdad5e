// Stand-in for the XNA 3.1 content pipeline's .x importer: reads the frames of a DirectX text-format file as model
// bones (name, FrameTransformMatrix relative to the parent, parent, index in pre-order). Everything else is skipped.
// Not part of the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    internal class XFileReader
    {
        readonly List<string> tokens = new List<string>();
        readonly List<ModelBone> bones = new List<ModelBone>();
        int position;

        public static List<ModelBone> ReadBones(string text)
        {
            // Only the text format passes: the format field after the version must begin with txt,
            // so the binary and compressed forms that the DirectX .x format also defines throw
            // here.
            if (!text.StartsWith("xof ") || !text.Substring(8, 3).Equals("txt"))
            {
                throw new InvalidDataException("Not a DirectX text-format (.x) file.");
            }
            XFileReader reader = new XFileReader();
            reader.Tokenize(text.Substring(text.IndexOf('\n') + 1));
            while (reader.position < reader.tokens.Count)
            {
                reader.ReadItem(null);
            }
            return reader.bones;
        }

        // Tokens: '{', '}', ';', ',', quoted strings and words. Comments (// and #) are dropped.
        void Tokenize(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '#' || (c == '/' && i + 1 < text.Length && text[i + 1] == '/'))
                {
                    while (i < text.Length && text[i] != '\n')
                    {
                        i++;
                    }
                }
                else if (c == '{' || c == '}' || c == ';' || c == ',')
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else if (c == '"')
                {
                    int end = text.IndexOf('"', i + 1);
                    if (end < 0)
                    {
                        throw new InvalidDataException("Unterminated string in .x file.");
                    }
                    tokens.Add(text.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else
                {
                    StringBuilder word = new StringBuilder();
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && "{};,\"".IndexOf(text[i]) < 0)
                    {
                        word.Append(text[i]);
                        i++;
                    }
                    tokens.Add(word.ToString());
                }
            }
        }

        string Peek(int ahead)
        {
            return position + ahead < tokens.Count ? tokens[position + ahead] : null;
        }

        static bool IsWord(string token)
        {
            return token != null && token != "{" && token != "}" && token != ";" && token != ",";
        }

        // Reads one token or one block: `Type [Name] { ... }` or a reference `{ Name }`.
        void ReadItem(ModelBone parent)
        {
            string token = Peek(0);
            if (token == "{")
            {
                position++;
                SkipBody();
                return;
            }
            if (!IsWord(token))
            {
                if (token == "}")
                {
                    throw new InvalidDataException("Unexpected '}' in .x file.");
                }
                position++;
                return;
            }
            string name = null;
            if (Peek(1) == "{")
            {
                position += 2;
            }
            else if (IsWord(Peek(1)) && Peek(2) == "{")
            {
                name = Peek(1).Trim('"');
                position += 3;
            }
            else
            {
                position++;
                return;
            }
            if (token == "Frame")
            {
                ModelBone bone = new ModelBone(name ?? "", Matrix.Identity, parent, bones.Count);
                bones.Add(bone);
                ReadFrameBody(bone);
            }
            else if (token == "FrameTransformMatrix" && parent != null)
            {
                parent.Transform = ReadMatrixBody();
            }
            else
            {
                SkipBody();
            }
        }

        void ReadFrameBody(ModelBone bone)
        {
            while (Peek(0) != "}")
            {
                if (Peek(0) == null)
                {
                    throw new InvalidDataException("Unterminated Frame in .x file.");
                }
                ReadItem(bone);
            }
            position++;
        }

        // 16 floats, row-major, the translation in values 13..15.
        Matrix ReadMatrixBody()
        {
            List<float> values = new List<float>();
            while (Peek(0) != "}")
            {
                string token = Peek(0);
                if (token == null)
                {
                    throw new InvalidDataException("Unterminated FrameTransformMatrix in .x file.");
                }
                if (IsWord(token))
                {
                    values.Add(float.Parse(token, NumberStyles.Float, CultureInfo.InvariantCulture));
                }
                position++;
            }
            position++;
            if (values.Count != 16)
            {
                throw new InvalidDataException("FrameTransformMatrix needs 16 values.");
            }
            return new Matrix(values[0], values[1], values[2], values[3], values[4], values[5], values[6], values[7],
                values[8], values[9], values[10], values[11], values[12], values[13], values[14], values[15]);
        }

        void SkipBody()
        {
            int depth = 1;
            while (depth > 0)
            {
                string token = Peek(0);
                if (token == null)
                {
                    throw new InvalidDataException("Unterminated block in .x file.");
                }
                if (token == "{")
                {
                    depth++;
                }
                else if (token == "}")
                {
                    depth--;
                }
                position++;
            }
        }
    }
}
