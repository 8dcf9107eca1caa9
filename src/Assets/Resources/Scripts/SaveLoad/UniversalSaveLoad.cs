/*
 * Persists any object as a binary file under Application.persistentDataPath. save serializes it
 * with BinaryFormatter into the named file, replacing any existing file, and load deserializes it
 * back as T. When the file is absent, load returns whatever ifNoFile produces without writing it.
 * Failures are logged and rethrown to the caller.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.Utils;

namespace Assets.Resources.Scripts.SaveLoad
{
    public class UniversalSaveLoad
    {
        /// <summary>
        /// Сериализация любого объекта в заданный файл
        /// </summary>
        /// <param name="objectToSave"></param>
        /// <param name="fileName"></param>
        public static void save(object objectToSave, string fileName)
        {
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                // File.Create truncates an existing file, and the using block closes it even when
                // Serialize throws.
                using (FileStream file = File.Create(Application.persistentDataPath + "/" + fileName))
                {
                    bf.Serialize(file, objectToSave);
                }
            }
            catch (Exception ex) {
                SimpleLogger.Error("Error during serialize object. " + ex);
                throw;
            }
        }

        /// <summary>
        /// Загрузка любого сериализованного объекта из файла, если нет файла, то используется замещающий объект.
        /// </summary>
        /// <typeparam name="T">Тип загружаемого объекта.</typeparam>
        /// <param name="fileName">Имя файла для загрузки.</param>
        /// <param name="ifNoFile">Если нет файла для загрузки, то вызывается этот метод.</param>
        /// <returns></returns>
        public static T load<T>(string fileName, Func<T> ifNoFile)
        {
            // Only the file's existence is checked here. A file that exists but cannot be read or
            // cast to T throws instead of falling back to ifNoFile.
            if (File.Exists(Application.persistentDataPath + "/" + fileName))
            {
                try
                {
                    FileStream file = File.Open(Application.persistentDataPath + "/" + fileName, FileMode.Open);
                    try
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        return (T)bf.Deserialize(file);
                    }
                    catch (Exception ex)
                    {
                        // A failed cast to T also ends up here. The error is logged here and again
                        // by the outer catch before it reaches the caller.
                        SimpleLogger.Error("Error during deserialize AnalyticData: " + ex);
                        throw;
                    }
                    finally
                    {
                        file.Close();
                    }
                }catch(Exception ex) {
                    SimpleLogger.Error("Error during load serialized file: " + Application.persistentDataPath + "/" + fileName + "; Exception: " + ex);
                    throw;
                }
            }

            SimpleLogger.Log(Utils.LogType.SAVE_LOAD, "File not found. Invoke func.");
            // The produced value is returned as it is and nothing is saved, so later calls invoke
            // ifNoFile again until save writes the file.
            return ifNoFile();
        }
    }
}
