/* Stand-in for the native library RsaAlgorithm.dll (outside code, not in this tree), written from
 * 012's Md5Helper: RsaPubkeyDecrypt recovers the data signed with an RSA private key (PKCS#1 v1.5)
 * with the PEM public key ("BEGIN PUBLIC KEY"), through OpenSSL. At most 32 bytes are written
 * (the caller's buffer); returns the recovered length, or -1. */
#include <string.h>
#include <openssl/bio.h>
#include <openssl/evp.h>
#include <openssl/pem.h>
#include <openssl/rsa.h>

/* The key buffer has no terminating NUL: it ends with the "-----" that closes "-----END ...". */
static int pem_length(const char *pem)
{
    const char *end = NULL;
    for (int i = 0; i < 16384; i++) {
        if (!end && memcmp(pem + i, "-----END", 8) == 0) { end = pem + i + 8; i += 7; }
        else if (end && memcmp(pem + i, "-----", 5) == 0) return i + 5;
    }
    return -1;
}

int RsaPubkeyDecrypt(const unsigned char *encryptedDataBuff, int buffLen, const unsigned char *pemPubKeyBuff, unsigned char *outDataBuff)
{
    int result = -1, pemLen = pem_length((const char *)pemPubKeyBuff);
    if (pemLen < 0) return -1;
    BIO *bio = BIO_new_mem_buf(pemPubKeyBuff, pemLen);
    EVP_PKEY *key = PEM_read_bio_PUBKEY(bio, NULL, NULL, NULL);
    EVP_PKEY_CTX *ctx = key ? EVP_PKEY_CTX_new(key, NULL) : NULL;
    unsigned char plain[1024];
    size_t plainLen = sizeof plain;
    if (ctx && EVP_PKEY_verify_recover_init(ctx) > 0
        && EVP_PKEY_CTX_set_rsa_padding(ctx, RSA_PKCS1_PADDING) > 0
        && EVP_PKEY_verify_recover(ctx, plain, &plainLen, encryptedDataBuff, (size_t)buffLen) > 0) {
        memcpy(outDataBuff, plain, plainLen < 32 ? plainLen : 32);
        result = (int)plainLen;
    }
    EVP_PKEY_CTX_free(ctx);
    EVP_PKEY_free(key);
    BIO_free(bio);
    return result;
}
