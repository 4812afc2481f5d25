/*
 * Loads a PKCS#12 key store from a file resource using the given password. It exposes the private
 * key of the first key entry that holds one, together with that entry's certificate chain as an
 * array.
 */
using System;
using System.IO;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Spring.Core.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace Eltatra.Pdf
{
    public class SimpleCert
    {
        // Signing
        public AsymmetricKeyParameter Akp { get; private set; }
        public X509Certificate[] Chain { get; private set; }

        public SimpleCert(IResource res, string password)
        {
            // A null resource or a missing file throws FileNotFoundException; the message shows
            // "null" when res itself is null.
            if (res == null || !res.File.Exists)
            {
                throw new FileNotFoundException("Input does not exist: " + (res == null ? "null" : res.File.FullName));
            }

            var istr = new FileStream(res.File.FullName, FileMode.Open, FileAccess.Read);

            var ks = new Pkcs12StoreBuilder().Build(); ks.Load(istr, password.ToCharArray());
            
            // we just take the first private key entry in the keystore
            String alias = null;
            // Aliases are checked in the store's enumeration order, and the first key entry whose
            // key is private is chosen.
            foreach (string al in ks.Aliases)
            {
                if (ks.IsKeyEntry(al) && ks.GetKey(al).Key.IsPrivate)
                {
                    alias = al;
                    break;
                }
            }
            // The store has already been loaded into ks, so the file can be closed before the key
            // and chain are read.
            istr.Close();

            this.Akp = ks.GetKey(alias).Key;
            var engine = ks.GetCertificateChain(alias);
            this.Chain = new X509Certificate[engine.Length];
            
            // The chain keeps the store's order: element i holds the certificate of chain entry i.
            for (var i = 0; i < engine.Length; i++)
            {
                this.Chain[i] = engine[i].Certificate;
            }
        }
    }
}
